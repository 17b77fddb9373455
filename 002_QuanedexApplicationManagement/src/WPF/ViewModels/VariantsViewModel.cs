/*
 * Offers deployment variants to choose from and routes the chosen one to the next view. A variant
 * with no installable models only updates what is installed, through UpdateViewModel in installer
 * mode; otherwise InstallViewModel receives its models together with the update apps and legal
 * agreements.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF.Models;
using Quanedex.ApplicationManagement.WPF.SetupDeployment;
using WpfApp = System.Windows.Application;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class VariantsViewModel : BaseViewModel
    {
        public VariantsViewModel(ICollection<InstalledApplicationModel> updateApps, IReadOnlyCollection<RequiredLegalAgreementType> requiredLegalAgreements, string? prompt, ICollection<VariantModel> variants)
        {
            UpdateApps = updateApps;
            RequiredLegalAgreements = requiredLegalAgreements;
            Prompt = prompt;
            Variants = variants;
            CancelCommand = new Command(() => { WpfApp.Current.Shutdown(); });
            SelectVariantCommand = new Command(SelectVariant);
        }

        public ICommand CancelCommand { get; }

        public ICommand SelectVariantCommand { get; }

        public ICollection<InstalledApplicationModel> UpdateApps { get; }

        public IReadOnlyCollection<RequiredLegalAgreementType> RequiredLegalAgreements { get; }

        public ICollection<VariantModel> Variants { get; }

        public string? Prompt { get; }

        /// <summary>
        /// Both texts are read from DeploymentConfiguration once, when the view model is created.
        /// </summary>
        public string InstallTitle { get; } = DeploymentConfiguration.InstallationTitle;
        public string? InstallWelcome { get; } = DeploymentConfiguration.InstallationWelcome;

        private void SelectVariant(object? parameter)
        {
            // The command parameter must be a VariantModel; anything else, including null, is
            // ignored.
            if (parameter is not VariantModel variant)
            {
                return;
            }

            if (variant.InstallableModels.Count == 0)
            {
                ViewManager.Show(new UpdateViewModel(UpdateApps, RequiredLegalAgreements, true));
                return;
            }

            ViewManager.Show(new InstallViewModel(variant.InstallableModels, UpdateApps, RequiredLegalAgreements));
        }
    }
}
