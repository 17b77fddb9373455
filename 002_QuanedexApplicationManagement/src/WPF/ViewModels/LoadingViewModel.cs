/*
 * Reads the invocation info, connects to the worker and branches on the mode. Update and the
 * default overview send a check for updates; Install checks the named installables; Uninstall
 * lists applications; SwitchChannel lists channels. Each branch ends by handing exactly one next
 * screen to ViewManager. Errors are thrown, except in the overview branch, which shows them as
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF.Models;
using Quanedex.ApplicationManagement.WPF.SetupDeployment;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    /// <summary>
    /// The first screen: asks the worker what the invocation's mode needs and shows the screen that
    /// follows from the answer. A failure shows the error screen (TaskViewModel).
    /// </summary>
    public class LoadingViewModel : TaskViewModel
    {
        public string Text => "Die Programmverwaltung wird geladen...";

        protected override async Task RunAsync()
        {
            // InvocationInfo must be set before this screen runs. Otherwise the throw ends the
            // task.
            var info = App.InvocationInfo ?? throw new System.Exception("Die Anwendung wurde nicht initialisiert");
            var connector = await info.GetConnectorAsync();
            var verctl = connector.GetInterface();

            switch (info.Mode)
            {
                case InvocationInfo.InvocationMode.Update:
                {
                    // The ignore-unavailable flag is sent only when SkipUnavailableTargets is set;
                    // otherwise Flags stays null.
                    var response = await verctl.RequestAsync(new CheckForUpdatesRequestType(CreateCheckTargets(info.Targets))
                    {
                        IncludeApplicationInfo = true,
                        OverrideFeedUrl = info.OverrideFeedUrl,
                        Flags = info.SkipUnavailableTargets
                            ? new List<FlagType> { new(RequestFlags.IgnoreUnavailableApplicationsFlag, true) }
                            : null,
                    });
                    // Any error in the response aborts the whole update before any screen is
                    // shown.
                    ThrowFirstError(response);
                    var apps = InstalledApplicationModel.FromTargets(response.Target);
                    if (info.SkipUpdateWelcomePage)
                    {
                        // Skipping the welcome page goes straight to applying every installation
                        // whose action is not None, which by default means those with an update.
                        ShowApplying(apps.SelectMany(x => x.CreateApplying()).ToList(), response.RequiredLegalAgreements, false);
                    }
                    else
                    {
                        ViewManager.Show(new UpdateViewModel(apps, response.RequiredLegalAgreements, false));
                    }

                    break;
                }
                case InvocationInfo.InvocationMode.Install:
                {
                    // Names come from the targets or, without any, from the configured apps. An
                    // unknown name throws TargetNotFound in GetCommonApplication before any
                    // request is sent.
                    var names = info.Targets ?? DeploymentConfiguration.Apps.Select(x => x.Name).ToArray();
                    var installables = names.Select(x => new InstallableModel(GetCommonApplication(x))).ToList();
                    var targets = installables.Select(x => new CheckForUpdatesRequestTargetType
                    {
                        Application = x.Name,
                        Install = x.CreateApplying().CreateInstallRequest(info),
                    }).ToList();
                    // IncludeUpToDate makes installed but current applications come back too, so
                    // they can be separated from new ones below.
                    var response = await verctl.RequestAsync(new CheckForUpdatesRequestType(targets)
                    {
                        IncludeUpToDate = true,
                        IncludeApplicationInfo = true,
                        OverrideFeedUrl = info.OverrideFeedUrl,
                    });
                    ThrowFirstError(response);

                    // Not installed yet: no current version.
                    var installed = response.Target.Where(x => x.CurrentVersion != null).ToList();
                    // Example: targets A and B, where A reports a current version. Then
                    // installables keep only B, and A becomes an update model.
                    installables.RemoveAll(x => installed.Any(y => y.Application == x.Name));
                    var updateApps = InstalledApplicationModel.FromTargets(installed);
                    var variants = DeploymentConfigurationExtension.GetExtension<DeploymentVariants>();
                    // The variants extension is optional. When present, each variant gets the
                    // remaining installables whose names it lists.
                    if (variants != null)
                    {
                        var variantModels = variants.Variants
                            .Select(v => new VariantModel(v, installables.Where(x => v.ApplicationNames.Contains(x.Name)).ToList()))
                            .ToList();
                        ViewManager.Show(new VariantsViewModel(updateApps, response.RequiredLegalAgreements, variants.Prompt, variantModels));
                    }
                    else
                    {
                        ViewManager.Show(new InstallViewModel(installables, updateApps, response.RequiredLegalAgreements));
                    }

                    break;
                }
                case InvocationInfo.InvocationMode.Uninstall:
                {
                    var items = new List<ListApplicationsResponseItemType>();
                    // A null target asks for every application. With names, each gets its own
                    // request and the results are concatenated.
                    foreach (var target in info.Targets ?? new string?[] { null })
                    {
                        items.AddRange((await verctl.RequestAsync(new ListApplicationsRequestType { Application = target })).Applications);
                    }

                    // The flag is true when any listed item is the application management itself.
                    ViewManager.Show(new UninstallViewModel(items.Select(x => new UninstallApplicationModel(x)).ToList(),
                        items.Any(x => x.ApplicationInfo?.IsApplicationManagement == true)));
                    break;
                }
                case InvocationInfo.InvocationMode.SwitchChannel:
                {
                    // A missing Targets array also fails, since ?.Length gives null, which is not
                    // 1.
                    if (info.Targets?.Length != 1)
                    {
                        throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Es muss genau ein Ziel angegeben werden");
                    }

                    var response = await verctl.RequestAsync(new ListChannelsRequestType(
                        new List<ListChannelsRequestTargetType> { new(info.Targets[0]) }));
                    // Channels of all returned targets are flattened. The current one is the first
                    // with IsCurrent, or null if none is.
                    var channels = response.Target.SelectMany(x => x.Channels).Select(x => new ChannelModel(x)).ToList();
                    ViewManager.Show(new SwitchChannelViewModel(info.Targets[0], channels, channels.FirstOrDefault(x => x.IsCurrent), info.BackToLoading));
                    break;
                }
                default:
                {
                    // There is no ThrowFirstError here: errors become "application: message" lines
                    // on the overview.
                    var response = await verctl.RequestAsync(new CheckForUpdatesRequestType(CreateCheckTargets(null))
                    {
                        IncludeUpToDate = true,
                        IncludeApplicationInfo = true,
                        OverrideFeedUrl = info.OverrideFeedUrl,
                    });
                    ViewManager.Show(new OverviewViewModel(InstalledApplicationModel.FromTargets(response.Target),
                        response.Error.Select(x => $"{x.Application}: {x.Message}").ToList(), response.RequiredLegalAgreements));
                    break;
                }
            }
        }

        /// <summary>One target per name; without names one that stands for every application.</summary>
        private static List<CheckForUpdatesRequestTargetType> CreateCheckTargets(string[]? targets) =>
            (targets ?? new string?[] { null }).Select(x => new CheckForUpdatesRequestTargetType { Application = x }).ToList();

        private static CommonApplications.CommonApplication GetCommonApplication(string name) =>
            CommonApplications.AllApplications.TryGetValue(name, out var application)
                ? application
                : throw new ApplicationManagementException(ErrorCode.TargetNotFound, "Unbekannte Anwendung " + name);

        /// <summary>
        /// Only the first error is thrown, with its code and message carried over through
        /// FromError.
        /// </summary>
        private static void ThrowFirstError(CheckForUpdatesResponseType response)
        {
            var error = response.Error.FirstOrDefault();
            if (error != null)
            {
                throw ApplicationManagementException.FromError(error.Code, error.Message);
            }
        }
    }
}
