/*
 * Gives derived view models one shared step to start applying changes, inserting the legal
 * agreement screen first whenever agreements still need accepting.
 */
using System.Collections.Generic;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF.Models;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public abstract class BaseViewModel
    {
        protected void ShowApplying(IReadOnlyCollection<ApplyingModel> apps, IReadOnlyCollection<RequiredLegalAgreementType> requiredLegalAgreements, bool isInstaller)
        {
            // A null list and an empty list both skip the agreement screen, so isInstaller only
            // has an effect there.
            if (requiredLegalAgreements != null && requiredLegalAgreements.Count > 0)
            {
                ViewManager.Show(new LegalAgreementsViewModel(apps, requiredLegalAgreements, isInstaller));
                return;
            }
            
            ViewManager.Show(new ApplyingViewModel(apps));
        }
    }
}
