/*
 * Pairs a deployment variant's name and description with the installable models it covers.
 * LoadingViewModel passes only applications that are not installed yet, so the collection can be
 * empty.
 */
using System.Collections.Generic;
using Quanedex.ApplicationManagement.WPF.SetupDeployment;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// A variant a setup offers, with the applications it installs.
    /// </summary>
    public class VariantModel
    {
        public VariantModel(DeploymentVariant variant, ICollection<InstallableModel> installableModels)
        {
            Name = variant.Name;
            Description = variant.Description;
            InstallableModels = installableModels;
        }

        public string Name { get; }

        public string Description { get; }

        public ICollection<InstallableModel> InstallableModels { get; }
    }
}
