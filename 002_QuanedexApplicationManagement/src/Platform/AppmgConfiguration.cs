/*
 * Tells whether self-elevation is switched off; only the exact machine-wide setting value 1
 * counts, and a missing value means it stays on.
 */
namespace Quanedex.ApplicationManagement.Platform
{
    public static class AppmgConfiguration
    {
        /// <summary>Ob Selbst-Elevation deaktiviert ist (bezieht sich auf Windows), siehe #58</summary>
        public static bool DisableAutoElevation => PlatformDependent.Get().GetGlobalConfigurationValue("DisableAutoElevation") == "1";
    }
}
