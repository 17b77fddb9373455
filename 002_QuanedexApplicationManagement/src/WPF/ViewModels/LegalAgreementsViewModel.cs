/*
 * Backs a screen where every required legal agreement must be accepted before applying can
 * continue. Each agreement becomes a model whose change events recompute whether Continue is
 * enabled and whose open requests display the document. Continuing forwards the same apps and the
 * agreement list to the applying screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.WPF.Models;

namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    public class LegalAgreementsViewModel
    {
        private readonly IReadOnlyCollection<RequiredLegalAgreementType> _requiredLegalAgreements;
        private const string InstallerText = "Für die Installation der gewünschten Software ist es erforderlich, dass Sie die folgenden Dokumente lesen und akzeptieren:";
        private const string UpdaterText = "Bitte akzeptieren Sie die folgenden geänderten Dokumente, um mit der Aktualisierung fortzufahren:";
        private readonly Command _continueCommand;

        public LegalAgreementsViewModel(IReadOnlyCollection<ApplyingModel> apps, IReadOnlyCollection<RequiredLegalAgreementType> requiredLegalAgreements, bool isInstaller)
        {
            _requiredLegalAgreements = requiredLegalAgreements;
            Apps = apps;
            // Agreements are shown sorted by description; enumerating a null list here would
            // throw, and ShowApplying only calls this with a non-empty one.
            Agreements = requiredLegalAgreements.OrderBy(x => x.Description).Select(x => new LegalAgreementModel(x)).ToList();

            foreach (var model in Agreements)
            {
                model.PropertyChanged += ModelOnPropertyChanged;
                model.OpenRequested += ModelOnOpenRequested;
            }

            // Continue starts disabled and is enabled only once every model reports HasAgreed,
            // checked again on any property change of any model.
            _continueCommand = new Command(Continue) { Enabled = false };
            CancelCommand = new Command(() => Application.Current.Shutdown());
            Prompt = isInstaller ? InstallerText : UpdaterText;
        }

        public ICommand CancelCommand { get; }
        public ICommand ContinueCommand => _continueCommand;
        public string Prompt { get; }
        public ICollection<LegalAgreementModel> Agreements { get; }
        public IReadOnlyCollection<ApplyingModel> Apps { get; }

        private void Continue()
        {
            // The full required list is passed on as the accepted agreements.
            ViewManager.Show(new ApplyingViewModel(Apps) { AcceptedAgreements = _requiredLegalAgreements });
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _continueCommand.Enabled = Agreements.All(x => x.HasAgreed);
        }

        private void ModelOnOpenRequested(object sender, RequiredLegalAgreementType e)
        {
            try
            {
                // RTF documents are read from LocalPath and shown in the built-in viewer as a
                // modal dialog, and the stream is disposed after the dialog closes; other types
                // are passed to Process.Start.
                if (e.MimeType == "application/rtf")
                {
                    using var stream = File.OpenRead(e.LocalPath);
                    var viewer = new RtfViewer();
                    viewer.Load(stream);
                    viewer.ShowDialog();
                    return;
                }
                Process.Start(e.LocalPath);
            }
            catch (Exception exception)
            {
                // Any failure opening or showing the document is reported in a message box instead
                // of escaping the event handler.
                MessageBox.Show("Fehler beim Anzeigen des Dokuments: " + exception.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
