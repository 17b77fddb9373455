using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.WPF.SetupDeployment
{
    /// <summary>
    /// The settings of a setup built from this program. The plain management tool is no setup:
    /// Enabled is false, and the optional fields DeploymentExperience and DeploymentVariants, read
    /// by name through DeploymentConfigurationExtension, are not declared.
    /// </summary>
    public static class DeploymentConfiguration
    {
        public static bool Enabled => false;

        public static string InstallationTitle => "QUANEDEX Programmverwaltung";

        public static string? InstallationWelcome => null;

        public static bool IsOfflineInstaller => false;

        /// <summary>The applications the setup installs when no --target names them.</summary>
        public static IReadOnlyList<DeploymentApp> Apps { get; } = new DeploymentApp[0];

        public class DeploymentApp
        {
            public DeploymentApp(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }
}
