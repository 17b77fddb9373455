namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// A piece of a deployment experience text: plain, or a link when Link is set.
    /// </summary>
    public class DeploymentExperienceEntryModel
    {
        public DeploymentExperienceEntryModel(string text, string? link)
        {
            Text = text;
            Link = link;
        }

        public string Text { get; }

        public string? Link { get; }
    }
}
