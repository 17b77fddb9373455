/*
 * Backs the first installer screen, which lists the apps to install plus installed apps that will
 * be updated along the way. Titles and texts come from DeploymentConfiguration, and the intro text
 * depends on whether the installer is offline. The install command merges both lists into one
 * batch of applying models and hands it, together with the required agreements, to the shared step
 * that may show the agreement screen first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF.Models;
using Quanedex.ApplicationManagement.WPF.SetupDeployment;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class InstallViewModel : BaseViewModel
    {
        public ICommand CancelCommand { get; }
        public ICommand InstallCommand { get; }
        public ICommand ProxyOptionsCommand { get; }
        public string InstallTitle { get; } = DeploymentConfiguration.InstallationTitle;
        public string InstallWelcome { get; } = DeploymentConfiguration.InstallationWelcome;
        public ICollection<InstallableModel> Apps { get; }
        public ICollection<InstalledApplicationModel> UpdateApps { get; }
        public IReadOnlyCollection<RequiredLegalAgreementType> RequiredLegalAgreements { get; }
        public string InstallText { get; }
        public bool HasAdditionalUpdates => UpdateApps.Count > 0;
        public ImageSource InstallButtonImageSource { get; }

        public InstallViewModel(
            IEnumerable<InstallableModel> apps,
            IEnumerable<InstalledApplicationModel> updateApps,
            IReadOnlyCollection<RequiredLegalAgreementType> requiredLegalAgreements)
        {
            RequiredLegalAgreements = requiredLegalAgreements;
            // Inputs are materialized into lists so the counts and the later Install call see one
            // fixed set.
            Apps = apps.ToList();
            UpdateApps = updateApps.ToList();
            InstallText = DeploymentConfiguration.IsOfflineInstaller
                ? "Dieses Programm wird die folgende Software installieren:"
                : "Dieses Programm wird die folgende Software herunterladen und installieren:";
            InstallCommand = new Command(Install);
            CancelCommand = new Command(() => Application.Current.Shutdown());
            InstallButtonImageSource = WindowsIconUtil.GetUacImageSource();
            ProxyOptionsCommand = new Command(() => ViewManager.Show(new ProxySettingsViewModel()));
        }

        private void Install()
        {
            // Each new install gives one applying model, while each installed app may give several
            // through SelectMany; new installs come first, and passing true selects the installer
            // prompt on the agreement screen.
            var apps = Apps.Select(x => x.CreateApplying()).Concat(UpdateApps.SelectMany(x => x.CreateApplying())).ToList();
            ShowApplying(apps, RequiredLegalAgreements, true);
        }
    }
}
