/*
 * Defines the operations that differ between operating systems and hands out one shared
 * implementation through Get. The instance is built on the first call and reused for the life of
 * the process, so the Windows implementation's field initializers, which read the registry, run at
 * that moment. The constants name the data folder under local application data and the proxy
 * setting names read through GetGlobalConfigurationValue.
 */
using System;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Platform
{
  /// <summary>Abstraktion der plattformabhängigen Funktionen (Pfade, Konfiguration, Rechte, Hilfsklassen).</summary>
  public abstract partial class PlatformDependent
  {
    public const string WindowsDataDirRelativeToLocalAppData = "QUANEDEX\\ApplicationManagement";
    public const string ConfigurationProxyUri = "ProxyUri";
    public const string ConfigurationProxyUserName = "ProxyUserName";
    public const string ConfigurationProxyPassword = "ProxyPassword";

    /// <summary>
    /// GetImpl builds the Windows implementation on Windows and the Unix implementation elsewhere.
    /// </summary>
    private static readonly Lazy<PlatformDependent> InstanceLazy = new Lazy<PlatformDependent>(GetImpl);

    public abstract bool IsWindows { get; }

    public abstract string[] ValidExecutableExtensions { get; }

    public abstract string TargetInstallPath { get; }

    public abstract string GetExecutingPath();

    public abstract string GetLogDirectory(string dataDirectory);

    public abstract string GetDataDirectory();

    public abstract string GetCurrentUserIdentifier();

    public abstract string GetUserProfilesDirectory();

    public abstract IEnumerable<AllowedPathSpec> GetAllowedUserProfilePaths();

    public abstract IEnumerable<string> GetCurrentPath();

    public abstract IEnumerable<string> GetCommonApplicationInstallLocations();

    public abstract IEnumerable<string> GetForbiddenPaths();

    public abstract bool GetIsSuperUser();

    public abstract ILauncherHelper? GetLauncherHelper();

    public abstract IUninstallEntryHelper? GetUninstallEntryHelper();

    public abstract IProcessHelper? GetProcessHelper();

    public abstract IFileSystemHelper? GetFileSystemHelper();

    public abstract void RemoveRegistryKey(string path);

    public abstract string? GetGlobalConfigurationValue(string name);

    public static PlatformDependent Get()
    {
      return InstanceLazy.Value;
    }

    private static PlatformDependent GetImpl()
    {
      return Environment.OSVersion.Platform == PlatformID.Win32NT ? new Windows() : new Unix();
    }
  }

  /// <summary>
  /// A path that may be touched, with an optional required suffix. The Windows implementation pairs
  /// the common desktop with .lnk.
  /// </summary>
  public readonly struct AllowedPathSpec
  {
    public readonly string Path;
    public readonly string? RequiredSuffix;

    public AllowedPathSpec(string path, string? requiredSuffix = null)
    {
      Path = path;
      RequiredSuffix = requiredSuffix;
    }
  }
}
