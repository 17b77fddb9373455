/*
 * Groups DeploymentVariant entries in constructor order, plus an optional, settable prompt string.
 */
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.WPF.SetupDeployment
{
    public class DeploymentVariants
    {
        public DeploymentVariants(params DeploymentVariant[] variants)
        {
            Variants = variants;
        }

        public string? Prompt { get; set; }

        public IReadOnlyList<DeploymentVariant> Variants { get; }
    }
}
