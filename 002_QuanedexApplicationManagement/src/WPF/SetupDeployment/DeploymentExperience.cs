/*
 * Holds an ordered, read-only sequence of timed display steps, with a settable flag for whether
 * the sequence repeats.
 */
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.WPF.SetupDeployment
{
    public class DeploymentExperience
    {
        public DeploymentExperience(params DeploymentExperienceStep[] steps)
        {
            Steps = steps;
        }

        public IReadOnlyList<DeploymentExperienceStep> Steps { get; }

        public bool Loop { get; set; }
    }
}
