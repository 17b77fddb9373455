using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Quanedex.ApplicationManagement.Update;
using Quanedex.ApplicationManagement.Platform;

namespace Quanedex.ApplicationManagement.Verctl
{
    public static class ApplicationUtils
    {
        private static readonly Regex ValidApplicationNameRegex = new Regex(@"^[A-Za-z0-9_\-]+$");

        public static void ValidateApplicationName(string application)
        {
            if (!ValidApplicationNameRegex.IsMatch(application))
                throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Ungültiger Anwendungsname");
        }

        public static IEnumerable<Application> GetFromName(InvocationInfo info, string applicationName, bool allowFuzzy)
        {
            if (applicationName == null)
            {
                if (!allowFuzzy)
                    throw new ApplicationManagementException(ErrorCode.InvalidOperation, "Ein Anwendungsname ist erforderlich");

                return info.GetAvailableApplications();
            }

            // Finde Ziel anhand Parameter 'application'
            if (ValidApplicationNameRegex.IsMatch(applicationName))
            {
                IEnumerable<Application> applications = info.GetAvailableApplications();
                if (allowFuzzy)
                {
                    applications = applications.Where(app => IsPartialApplicationNameMatch(applicationName, app.Configuration.Name));
                }
                else
                {
                    applications = applications.Where(app => IsApplicationNameMatch(applicationName, app.Configuration.Name));
                }

                return applications;
            }

            // Ziel ist ein Pfad
            if (Path.IsPathRooted(applicationName) && Application.IsValidRootPath(applicationName))
            {
                if (info.IsAutoElevated && !info.IsRootPathOfInstalledApplication(applicationName))
                    throw new ApplicationManagementException(ErrorCode.SecurityViolation, "Die angegebene Anwendung ist nicht in der Programmverwaltung registriert");

                return new[] { new Application(applicationName) };
            }

            return Array.Empty<Application>();
        }

        /// <summary>
        /// Prüft, ob der Name einer Anwendung mit gegebenem Muster übereinstimmt
        /// </summary>
        /// <param name="pattern">Muster nach welchem gesucht werden soll</param>
        /// <param name="name">Name der Zielanwendung</param>
        /// <returns>Zeigt, ob das Muster dem Anwendungsnamen entspricht</returns>
        private static bool IsApplicationNameMatch(string pattern, string name) => pattern.Equals(name, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Prüft, ob ein Teil des Namens einer Anwendung mit gegebenem Muster übereinstimmt
        /// </summary>
        /// <param name="pattern">Muster nach welchem gesucht werden soll</param>
        /// <param name="name">Name der Zielanwendung</param>
        /// <returns>Zeigt, ob das Muster einen Teil des Anwendungsnamens angibt</returns>
        private static bool IsPartialApplicationNameMatch(string pattern, string name)
        {
            // Ausprägungen einer Anwendung für mehrere Kunden (z.B. Produkt-Kunde-Variante) möchte man häufig kurz über das Präfix listen/updaten, anstatt immer den vollen Namen angeben zu müssen, dabei ist die textuelle Reihenfolge wichtig
            for (int index = name.IndexOf('-'); index != -1; index = name.IndexOf('-', index + 1))
            {
                if (IsApplicationNameMatch(pattern, name.Substring(0, index)))
                    return true;
            }

            return IsApplicationNameMatch(pattern, name);
        }
    }
}
