/*
 * Merges legal agreements from two sources, those already accepted and those listed by application
 * feeds, keeping the highest version per id. DownloadAndAddRequiredAgreementsAsync then downloads
 * each unaccepted feed agreement. It saves each one to a uniquely named "legal_" file under
 * LegalAgreements in the data directory and appends it to the caller's collection.
 * ClearAllDownloadedAgreements deletes those files by their prefix. With equal versions the entry
 * added first wins, so an accepted agreement hides a feed agreement of the same version only when
 * added before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Configuration;
using Quanedex.ApplicationManagement.Feed;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Update;
using Quanedex.ApplicationManagement.Verctl;

namespace Quanedex.ApplicationManagement
{
    public class LegalAgreementHandler
    {
        private const string Prefix = "legal_";
        private readonly string _agreementDir;
        private readonly Dictionary<string, Entry> _entryMap = new();

        public LegalAgreementHandler(InvocationInfo info)
        {
            _agreementDir = Path.Combine(info.DataDirectory, "LegalAgreements");
        }

        public void AddAcceptedLegalAgreements(AcceptedLegalAgreements agreements)
        {
            foreach (var agreement in agreements.AcceptedAgreements)
            {
                // Version.Parse throws on malformed text, ending the loop with earlier entries
                // kept.
                Version version = Version.Parse(agreement.Version);

                // Versions compare by numeric components: an accepted 1.2 is replaced by a feed
                // 1.10, which then needs acceptance.
                if (!_entryMap.TryGetValue(agreement.Id, out var existingEntry) || existingEntry.Version < version)
                    _entryMap[agreement.Id] = new(null, null, version, true);
            }
        }

        public void AddCollectedLegalAgreements(IEnumerable<Feed.LegalAgreementType> legalAgreements, ApplicationVersionController controller)
        {
            foreach (Feed.LegalAgreementType agreement in legalAgreements)
            {
                Version version = Version.Parse(agreement.Version);

                if (!_entryMap.TryGetValue(agreement.Id, out var existingEntry) || existingEntry.Version < version)
                    _entryMap[agreement.Id] = new(agreement, controller, version, false);
            }
        }

        public void ClearAllDownloadedAgreements()
        {
            if (!Directory.Exists(_agreementDir)) return;

            foreach (string file in Directory.EnumerateFiles(_agreementDir, Prefix + "*"))
            {
                try
                {
                    SafeAccess.ValidatePath(file);
                    File.Delete(file);

                    Logger.Log("Temporäres Dokument " + file + " wurde gelöscht");
                }
                catch (Exception e)
                {
                    Logger.Log(e, "Konnte temporäres Dokument " + file + " nicht löschen");
                }
            }
        }

        public async Task DownloadAndAddRequiredAgreementsAsync(ICollection<RequiredLegalAgreementType> requiredLegalAgreements, CancellationToken ct = default)
        {
            Directory.CreateDirectory(_agreementDir);

            foreach (var entry in _entryMap.Values)
            {
                // Accepted entries carry no blob or controller, so only feed entries are
                // downloaded.
                if (entry.Accepted || entry.AgreementBlob == null || entry.OriginController == null) continue;

                // The GUID in "N" format gives 32 hex digits. An unknown MIME type yields no
                // extension.
                string destPath = Path.Combine(_agreementDir, $"{Prefix}{Guid.NewGuid():N}{GuessExtensionFromMimeType(entry.AgreementBlob.MimeType)}");

                SafeAccess.ValidatePath(destPath);
                // The file closes at the end of each iteration. If a download throws, the partial
                // file remains, the exception propagates, and agreements already added stay in the
                // collection.
                using var file = File.Create(destPath);
                await entry.OriginController.DownloadBlobAsync(file, entry.AgreementBlob.ContentHash, ct);

                requiredLegalAgreements.Add(new(entry.AgreementBlob.Id, entry.AgreementBlob.Version, entry.AgreementBlob.Description, destPath, entry.AgreementBlob.MimeType));
            }
        }

        private static string GuessExtensionFromMimeType(string mimeType) => mimeType switch
        {
            "application/rtf" => ".rtf",
            "application/pdf" => ".pdf",
            "text/html" => ".html",
            _ => "",
        };

        /// <summary>
        /// Per-id record: accepted entries hold only the version, while feed entries also hold the
        /// blob and the controller that can download it.
        /// </summary>
        private readonly struct Entry
        {
            public readonly Feed.LegalAgreementType AgreementBlob;
            public readonly ApplicationVersionController OriginController;
            public readonly Version Version;
            public readonly bool Accepted;

            public Entry(Feed.LegalAgreementType agreementBlob, ApplicationVersionController originController, Version version, bool accepted)
            {
                AgreementBlob = agreementBlob;
                OriginController = originController;
                Version = version;
                Accepted = accepted;
            }
        }
    }
}
