/*
 * Reads a public static field of DeploymentConfiguration by name via reflection, giving null when
 * configuration is disabled or the field is absent.
 */
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Quanedex.ApplicationManagement.WPF.SetupDeployment
{
    internal static class DeploymentConfigurationExtension
    {
        public static object? GetExtension(string name)
        {
            if (!DeploymentConfiguration.Enabled)
            {
                return null;
            }

            var field = typeof(DeploymentConfiguration).GetField(name, BindingFlags.Public|BindingFlags.Static|BindingFlags.GetField);
            if (field == null)
            {
                return null;
            }

            return field.GetValue(null);
        }

        /// <summary>
        /// The field name is the type's simple name; a value of another type also yields null.
        /// </summary>
        public static T? GetExtension<T>() where T : class
        {
            return GetExtension(typeof(T).Name) as T;
        }
    }
}
