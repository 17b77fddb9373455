/*
 * Immutable pair of a text to display and how many seconds it stays shown, one entry of a
 * DeploymentExperience.
 */
namespace Quanedex.ApplicationManagement.WPF.SetupDeployment
{
    public class DeploymentExperienceStep
    {
        public DeploymentExperienceStep(string displayText, int displaySeconds)
        {
            DisplayText = displayText;
            DisplaySeconds = displaySeconds;
        }

        public string DisplayText { get; }

        public int DisplaySeconds { get; }
    }
}
