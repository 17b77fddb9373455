/*
 * Collects the settings of one command-line invocation and manages the target configuration, a
 * targets.xml file listing the root paths of managed applications. The constructor reads flags and
 * options, then takes the configuration file either from the target-config option or from next to
 * the located Verctl, and loads it. When neither gives a file, TargetConfiguration stays null,
 * which is the standalone mode. GetAvailableApplications builds Application objects from the
 * targets and caches them until ClearCachedApplications is called. Add and remove calls change the
 * configuration in memory and write it back only while the file exists, and a target stored as "."
 * means the folder of that file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Update;

namespace Quanedex.ApplicationManagement.Verctl
{
    public class InvocationInfo
    {
        private const string TargetConfigurationFileName = "targets.xml";

        public bool IsSuperUser { get; }
        public bool IsAutoElevated { get; set; }

        /// <summary>
        /// Stays null in standalone mode. After construction it is changed only by
        /// CreateEmptyTargetConfiguration, ReloadInstalledTargetConfiguration and
        /// RemoveTargetConfiguration.
        /// </summary>
        private string _targetConfigurationPath;
        private List<Application> _cachedAvailableApplications;

        public InvocationInfo(CliParser cli, bool isAutoElevated)
        {
            DontDeleteLocalBlobs = cli.HasFlag("keep-cache");
            // True when the no-su flag is given or when the platform reports superuser rights.
            IsSuperUser = cli.HasFlag("no-su") || PlatformDependent.Get().GetIsSuperUser();
            IsAutoElevated = isAutoElevated;

            var dataDirOverride = cli.GetOptionalValue("data");
            if (dataDirOverride != null)
            {
                SafeAccess.ValidatePath(dataDirOverride, true);
                DataDirectory = dataDirOverride;
                IsDataDirectoryOverridden = true;
            }
            else
            {
                DataDirectory = PlatformDependent.Get().GetDataDirectory();
            }

            var flags = new List<FlagType>();
            foreach (var flag in cli.GetValues("flag"))
            {
                // A leading '!' is stripped and passed as the second FlagType argument: "!beta"
                // becomes FlagType("beta", true), while "beta" becomes FlagType("beta").
                if (flag[0] == '!')
                {
                    flags.Add(new FlagType(flag.Substring(1), true));
                }
                else
                {
                    flags.Add(new FlagType(flag));
                }
            }
            RequestFlags = flags;

            var targetConfigOverride = cli.GetOptionalValue("target-config");
            if (targetConfigOverride != null)
            {
                // An explicit configuration path is refused in auto-elevated mode before any path
                // is stored.
                if (isAutoElevated)
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Angeben der Target-Konfiguration in diesem Modus nicht möglich");

                _targetConfigurationPath = targetConfigOverride;
            }
            else
            {
                string foundPath = FindInstalledTargetConfigurationPath();
                if (foundPath != null)
                    _targetConfigurationPath = foundPath;
            }

            if (_targetConfigurationPath != null)
                Logger.Log("Verwende Target-Konfiguration " + _targetConfigurationPath);
            else
                Logger.Log("Verwende keine Target-Konfiguration, da Standalone-Modus");

            if (_targetConfigurationPath != null)
            {
                SafeAccess.ValidatePath(_targetConfigurationPath);
            }

            // Leaves TargetConfiguration null when no path was chosen or when the file does not
            // exist.
            LoadTargetConfiguration();
        }

        public string DataDirectory { get; set; }

        public bool IsDataDirectoryOverridden { get; set; }

        public TargetConfigurationType TargetConfiguration { get; private set; }

        public bool DontDeleteLocalBlobs { get; }

        /// <summary>
        /// Set while checking an application that is not installed yet, which has no installed
        /// data beyond its install request.
        /// </summary>
        public bool IgnoreMissingExtendedData { get; set; }

        public List<FlagType> RequestFlags { get; }

        public void ClearCachedApplications() => _cachedAvailableApplications = null;

        /// <summary>
        /// Returns the cached list when there is one. Targets whose resolved root is null or
        /// missing on disk are skipped, and a target that throws while loading is logged and
        /// skipped. Without a configuration or target list, an empty array is returned and nothing
        /// is cached, so a later call checks again.
        /// </summary>
        public IReadOnlyCollection<Application> GetAvailableApplications()
        {
            if (_cachedAvailableApplications != null)
                return _cachedAvailableApplications;

            if (TargetConfiguration?.Targets == null)
                return new Application[0];

            _cachedAvailableApplications = new List<Application>();
            foreach (var t in TargetConfiguration.Targets)
            {
                try
                {
                    var rootPath = GetRootPath(t);
                    if (rootPath == null || !Directory.Exists(rootPath))
                        continue;
                    _cachedAvailableApplications.Add(new Application(rootPath));
                }
                catch (Exception e)
                {
                    Logger.Log(e, "Applikation unter " + t.Path + " konnte nicht geladen werden");
                }
            }

            return _cachedAvailableApplications;
        }

        /// <summary>
        /// Compares the given root with the folder that holds targets.xml, and returns false in
        /// standalone mode.
        /// </summary>
        public bool IsRootPathOfInstalledApplicationManagement(string rootPath)
        {
            if (_targetConfigurationPath == null)
                return false;

            var srcDir = Path.GetDirectoryName(_targetConfigurationPath);
            return srcDir != null && PlatformDependent.Get().GetFileSystemHelper().PathsEqual(rootPath, srcDir);
        }

        /// <summary>
        /// Uses the cached application list, so a target whose folder did not exist when the list
        /// was built never matches.
        /// </summary>
        public bool IsRootPathOfInstalledApplication(string rootPath)
        {
            var fsHelper = PlatformDependent.Get().GetFileSystemHelper();
            return GetAvailableApplications().Any(x => fsHelper.PathsEqual(x.RootPath, rootPath));
        }

        /// <summary>
        /// Does nothing when a configuration is already loaded. Otherwise it writes targets.xml
        /// with an empty target list next to the assembly, replacing any file already there, and
        /// sets TargetConfiguration only after that write.
        /// </summary>
        public void CreateEmptyTargetConfiguration()
        {
            if (TargetConfiguration != null)
                return;

            _targetConfigurationPath = GetTargetConfigurationPathRelativeToCurrentAssembly();
            Logger.Log("Wechsel in den Installed-Modus, initialisiere Target-Konfiguration unter " + _targetConfigurationPath);

            var config = new TargetConfigurationType()
            {
                Targets = new List<TargetType>()
            };

            SafeAccess.ValidatePath(_targetConfigurationPath);
            using (var stream = File.Create(_targetConfigurationPath))
            {
                ConfigurationSerializer.Serialize(stream, config);
                TargetConfiguration = config;
            }
        }

        /// <summary>
        /// Returns the object to standalone mode: afterwards Add, Remove and Save return false
        /// until a configuration is created or reloaded.
        /// </summary>
        public void RemoveTargetConfiguration()
        {
            if (_targetConfigurationPath == null)
                return;

            SafeAccess.ValidatePath(_targetConfigurationPath);

            if (File.Exists(_targetConfigurationPath))
                File.Delete(_targetConfigurationPath);
            TargetConfiguration = null;
            _targetConfigurationPath = null;
        }

        /// <summary>
        /// Returns false without a configuration, and true without writing when the root is already
        /// listed. A root equal to the configuration's folder is stored as ".", for example
        /// C:\Tools when targets.xml lies in C:\Tools. Otherwise the result of saving is returned.
        /// </summary>
        public bool AddAvailableApplication(string rootPath)
        {
            if (TargetConfiguration == null)
                return false;

            if (IsRootPathOfInstalledApplication(rootPath))
                return true;

            var fsHelper = PlatformDependent.Get().GetFileSystemHelper();
            var srcDir = Path.GetDirectoryName(_targetConfigurationPath);
            if (srcDir != null && fsHelper.PathsEqual(rootPath, srcDir))
            {
                rootPath = ".";
            }

            TargetConfiguration.Targets ??= new List<TargetType>();
            TargetConfiguration.Targets.Add(new TargetType(rootPath));

            return SaveTargetConfiguration();
        }

        public bool RemoveAvailableApplication(string rootPath)
        {
            if (TargetConfiguration == null)
                return false;

            var fsHelper = PlatformDependent.Get().GetFileSystemHelper();
            // Each target is first resolved through GetRootPath, so passing the configuration's
            // folder removes a "." entry; every matching duplicate is removed.
            TargetConfiguration.Targets?.RemoveAll(x => fsHelper.PathsEqual(GetRootPath(x), rootPath));

            return SaveTargetConfiguration();
        }

        /// <summary>
        /// AddAvailableApplication stores the folder of the target configuration as ".".
        /// </summary>
        private string GetRootPath(TargetType target) =>
            target.Path == "." ? Path.GetDirectoryName(_targetConfigurationPath) : target.Path;

        /// <summary>
        /// Overwrites the file only when it already exists, so a deleted targets.xml is never
        /// recreated. It returns false in that case and when no configuration is loaded.
        /// </summary>
        private bool SaveTargetConfiguration()
        {
            if (TargetConfiguration == null)
                return false;

            if (_targetConfigurationPath == null || !File.Exists(_targetConfigurationPath))
                return false;

            using (var stream = File.Create(_targetConfigurationPath))
            {
                ConfigurationSerializer.Serialize(stream, TargetConfiguration);
                return true;
            }
        }

        /// <summary>
        /// Looks for the management GUI in the folder of targets.xml. With no configuration path,
        /// Path.GetDirectoryName returns null, and so does this method.
        /// </summary>
        public string GetLocalManagementToolPath()
        {
            var parentDir = Path.GetDirectoryName(_targetConfigurationPath);
            if (parentDir == null)
                return null;

            var tool = new GuiToolFinder(parentDir);
            return tool.Found
                ? tool.Path
                : null;
        }

        /// <summary>
        /// Acts only when no configuration path is set, picking up a targets.xml that appeared next
        /// to Verctl after construction; a path already chosen is never reloaded.
        /// </summary>
        public void ReloadInstalledTargetConfiguration()
        {
            if (_targetConfigurationPath == null)
            {
                var path = FindInstalledTargetConfigurationPath();
                if (path != null)
                {
                    _targetConfigurationPath = path;
                    LoadTargetConfiguration();
                    Logger.Log("Verwende neu installierte Target-Konfiguration " + _targetConfigurationPath);
                }
            }
        }

        /// <summary>
        /// Throws SuperUserRequired unless IsSuperUser was true at construction.
        /// </summary>
        public void RequireSuperUser()
        {
            if (!IsSuperUser)
                throw new ApplicationManagementException(ErrorCode.SuperUserRequired, "Administratorrechte erforderlich");
        }

        /// <summary>
        /// Rejects the current operation whenever IsAutoElevated is set.
        /// </summary>
        public void RequireExplicitElevation()
        {
            if (IsAutoElevated)
                throw new ApplicationManagementException(ErrorCode.AutoElevated, "Operation vom aktuellen Modus nicht unterstützt");
        }

        /// <summary>
        /// Sucht (relativ zu Verctl.exe) nach der Target-Konfiguration. Liegt Verctl.exe nicht im unmittelbaren Pfad
        /// der Installation, dann wird keine Target-Konfiguration gefunden
        /// </summary>
        private string FindInstalledTargetConfigurationPath()
        {
            var verctlFinder = new VerctlFinder(false);
            if (verctlFinder.Found)
            {
                var parentDir = Path.GetDirectoryName(verctlFinder.Path);
                if (parentDir == null)
                    return null;

                // The file must already exist there; a missing file leaves the invocation in
                // standalone mode.
                var path = Path.Combine(parentDir, TargetConfigurationFileName);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            return null;
        }

        private void LoadTargetConfiguration()
        {
            if (_targetConfigurationPath != null && File.Exists(_targetConfigurationPath))
            {
                using FileStream reader = File.OpenRead(_targetConfigurationPath);
                // Replaces TargetConfiguration but does not reset _cachedAvailableApplications.
                TargetConfiguration = ConfigurationSerializer.DeserializeTargetConfigurationType(reader);
            }
            else
            {
                TargetConfiguration = null;
            }
        }

        private static string GetTargetConfigurationPathRelativeToCurrentAssembly()
        {
            // Uses the folder of the assembly that holds InvocationInfo, not the folder found
            // through VerctlFinder.
            var parentDir = Path.GetDirectoryName(typeof(InvocationInfo).Assembly.Location);
            if (parentDir == null)
                throw new Exception("Verctl-Basisverzeichnis kann nicht ermittelt werden");
            return Path.Combine(parentDir, TargetConfigurationFileName);
        }
    }
}
