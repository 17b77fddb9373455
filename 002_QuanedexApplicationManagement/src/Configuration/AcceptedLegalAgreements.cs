using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quanedex.ApplicationManagement.Configuration
{
    /// <summary>
    /// Haupteinstiegspunkt für die Verwaltung der akzeptierten rechtlich bindenden Dokumenten, die von der
    /// Anwendungsverwaltung geladen werden können.
    /// </summary>
    public class AcceptedLegalAgreements
    {
        /// <summary>
        /// Name der Datei, in der die akzeptierten Dokumente gespeichert sind
        /// </summary>
        private const string FileName = "agreements.xml";

        /// <summary>
        /// Der Speicherpfad, der für diese Instanz verwendet wird
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// Die akzeptierten Vereinbarungen
        /// </summary>
        public ICollection<LegalAgreementType> AcceptedAgreements { get; } = new List<LegalAgreementType>();

        /// <summary>
        /// Erzeugt eine Instanz der akzeptierten Dokumente in einem bestimmten Datenverzeichnis
        /// </summary>
        public AcceptedLegalAgreements(string dataDirectory)
        {
            _filePath = Path.Combine(dataDirectory, FileName);
        }

        /// <summary>
        /// Lädt die akzeptierten Vereinbarungen.
        /// </summary>
        /// <param name="dataDirectory">Das Anwendungsdatenverzeichnis</param>
        public static AcceptedLegalAgreements Load(string dataDirectory)
        {
            var result = new AcceptedLegalAgreements(dataDirectory);
            try
            {
                if (File.Exists(result._filePath))
                {
                    using (var input = File.OpenRead(result._filePath))
                    {
                        var data = ConfigurationSerializer.DeserializeAcceptedLegalAgreementsType(input);
                        if (data.LegalAgreements != null)
                        {
                            foreach (var legalAgreement in data.LegalAgreements)
                            {
                                result.AcceptedAgreements.Add(legalAgreement);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Fehler beim Laden der akzeptierten Dokumente");
            }

            return result;
        }

        /// <summary>
        /// Speichert die akzeptierten Vereinbarungen.
        /// </summary>
        public void Save()
        {
            try
            {
                using (Stream output = File.Create(_filePath))
                {
                    var acceptedAgreementsType = new AcceptedLegalAgreementsType
                    {
                        LegalAgreements = AcceptedAgreements.ToList()
                    };
                    ConfigurationSerializer.Serialize(output, acceptedAgreementsType);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Fehler beim Speichern der akzeptierten Dokumente");
            }
        }

        public void Accept(string id, string version)
        {
            var existingAgreement = AcceptedAgreements.FirstOrDefault(x => x.Id == id);
            if (existingAgreement != null)
            {
                var existingVersion = Version.Parse(existingAgreement.Version);
                if (Version.Parse(version) > existingVersion)
                {
                    // Version aktualisieren
                    existingAgreement.Version = version;
                }
            }
            else
            {
                AcceptedAgreements.Add(new LegalAgreementType(id, version));
            }
        }
    }
}
