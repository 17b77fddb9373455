/*
 * Immutable named option with a description and the application names it covers; calling with no
 * names yields an empty list.
 */
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.WPF.SetupDeployment
{
    public class DeploymentVariant
    {
        public DeploymentVariant(string name, string description, params string[] applicationNames)
        {
            Name = name;
            Description = description;
            ApplicationNames = applicationNames;
        }

        public string Name { get; }

        public string Description { get; }

        public IReadOnlyList<string> ApplicationNames { get; }
    }
}
