/*
 * Defines the fixed set of applications this program knows, each with its feed addresses, accepted
 * authority bytes, target platform and whether it is listed. Lookups go through AllApplications by
 * name and filter on the platform reported by PlatformDependent.Get(). An entry built for the
 * other platform is therefore neither listed nor accepted for install. TryGetCommonApplication
 * copies a known entry's settings into an install request, and GetInstallPath decides where that
 * entry is placed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanedex.ApplicationManagement.Ipc;
using Quanedex.ApplicationManagement.Platform;


namespace Quanedex.ApplicationManagement
{
    public static class CommonApplications
    {
        public class CommonApplication
        {
            /// <summary>
            /// isListed defaults to true; only the two application management entries pass false,
            /// which keeps them out of GetListedApplications.
            /// </summary>
            public CommonApplication(string name, string productName, string[] feedUrls, byte[][] authorities, bool isWindows, bool isListed = true)
            {
                Name = name;
                ProductName = productName;
                FeedUrls = feedUrls;
                Authorities = authorities;
                IsWindows = isWindows;
                IsListed = isListed;
            }

            public string Name { get; }
            public string ProductName { get; }
            public string[] FeedUrls { get; }
            public byte[][] Authorities { get; }
            public bool IsWindows { get; }
            public bool IsListed { get; }
        }

        /// <summary>
        /// Decoded once from the Base64 literal when the class is first used; every entry below
        /// shares this one array as its only authority.
        /// </summary>
        public static readonly byte[] AuthorityAppMg1 = Convert.FromBase64String(
@"LS0tLS1CRUdJTiBDRVJUSUZJQ0FURS0tLS0tCk1JSUZyekNDQTVlZ0F3SUJBZ0lKQU5sNW93Y3kv
NkYvTUEwR0NTcUdTSWIzRFFFQkN3VUFNRzR4Q3pBSkJnTlYKQkFZVEFrUkZNUll3RkFZRFZRUUlE
QTFPYVdWa1pYSnpZV05vYzJWdU1SOHdIUVlEVlFRS0RCWkVRVlJCVEVsTwpSU0JIYldKSUlDWWdR
Mjh1SUV0SE1TWXdKQVlEVlFRRERCMVdaWEp6YVc5dWMzWmxjc09Ed3JabVptVnVkR3hwClkyaDFi
bWNnTVRBZUZ3MHlNREExTWpBeE1ERTFNemhhRncwME1EQTFNVFV4TURFMU16aGFNRzR4Q3pBSkJn
TlYKQkFZVEFrUkZNUll3RkFZRFZRUUlEQTFPYVdWa1pYSnpZV05vYzJWdU1SOHdIUVlEVlFRS0RC
WkVRVlJCVEVsTwpSU0JIYldKSUlDWWdRMjh1SUV0SE1TWXdKQVlEVlFRRERCMVdaWEp6YVc5dWMz
Wmxjc09Ed3JabVptVnVkR3hwClkyaDFibWNnTVRDQ0FpSXdEUVlKS29aSWh2Y05BUUVCQlFBRGdn
SVBBRENDQWdvQ2dnSUJBTWZiMlBSYmo2VzgKYmNwMmlZajVMOXJTY21oQy9RVWpMU2ExY3lrRGcv
d2F1WWNkSnY0VUVDMm1mK0pqV25hUXJKdks2d1dwWUN3NgpxY0JUS1NKbTlkZFdzbEd4aHNaM3Ew
ZmUxRktnU3NLakFKRk1GL1ROWFNvaGkycGtaYndCVUt5YVB6cXBVckZVCjJISUVyTm84MnM3RXVL
ZzB6bU1WV3NSWHkzSXcxYTFLeDNmTUozQ2lQREJPM3A3S0FiWEdOWGUzZzNRZFVyMmMKZ01oNGZt
TWc3emNFamt5b0JzTXJ3TTJpTVU1Wm5ZWFJhZTVCempLVGMvL2cxYjJscEV1anpiN084c1ROay9F
VgpMZ3BGR2hRcHQ2R0Ezamo1UmhmWDE0aURUeTFocWJYT1lZclkvVnNJQW16ci9YSVRJN1kwdVU1
dEVSaklicjA0CnN1V0grbkp4eG5FYTdHcUtOb1VRWHJRaW00Y0t2QUZQWjBBb3JwS3VTY1NRTHE2
MnBXNEV3L29PbjFpdzJnbm0KWjFDdWpCMjJrTjZBVXpJUzA1eVRnSGVvMXZ5Uml3alRPeUdBUEtY
VnpRZEdyOXA1NXJYQVViYjBEVElJMWlkVApKaDdaeVVLL0FLaHhXckR5UFZad3VSZ3FwS1ZTd3NB
VitGU3YxNW9sQTdEMkpXM3NhOTBETnBBOEdkQkZmd2dsCm5TSi9IS1NnenVtc3N3RUR3S0gwb2hv
d1dlR1UvUHBjai8wSFo2UW5YUlJjZ2RFblAyd1FDcFJZdzZyM2NEdjkKQjllbVFXSHdhdmFHY0la
N0NMaWI4ZUVXSmVEQllONUVFT01OeUZJYzY5cVBSdEdLTDFqb00rTHBVUE9RbktGVQptNWh3T0p2
bHBqNk13K0tUcUZZRnFMZFFmQzIwaFpGbEFnTUJBQUdqVURCT01CMEdBMVVkRGdRV0JCU01wK3VP
CmlUOVVSUmpEbE0rOXBGNlg0WExYUmpBZkJnTlZIU01FR0RBV2dCU01wK3VPaVQ5VVJSakRsTSs5
cEY2WDRYTFgKUmpBTUJnTlZIUk1FQlRBREFRSC9NQTBHQ1NxR1NJYjNEUUVCQ3dVQUE0SUNBUUF4
Mm9HcVhMSlJWejhyd2hKSgozc2VsUzJRRjYzTkI3ZUtkemxpUTl1NitzRU0ycmg0ZXFCZHlNcUZY
WFNzK1Ftc2IwcC9qemQ1UlZWZjl5citPCkc3Q05IaG15SzI3TVE4QW00b0c4Qmg5OXdQRGRSZWtP
dDRyYUdheWcyRzMweWlTaEU1c2RJanM5ZU91OFh5ZGkKQ2MyMG40VCtHOHdjWktiWXQ1ZnNTVlNi
ZkhpRk9JNHIvSWdmNmw4YWF1VDRXckRZaHR0QzFucnRWYU1BL1VPLworM0NZbjZSN1BRSXVoQ3Fw
VGNjYUFoeHprWnYwdlVYRVRINmgyTnUvZnp0d2EzYjZjQUNvcEprMXNjcVFtUUJjCnV4RDlJSlNj
MTUydW0wbEloa3hIMGhMTGV0a0F2WjVkMldOZGdyMWs2OThoQVAvUmlyZTZ1NGo1Wlc4QlZybjkK
Z3VYVlBCckRwRElMRmZUSENyYkh6MXcwL1ZVVVV6SmV6T2IvVUExZFFINTgzMjVYWVkvK2kzMjd2
dmxXMlFldApNRlNtVzVWTzFzcWJ2K2hDMWV6NmttM1plZm5vNHZXYU1xSGRHTzg5cXllK1B6V2Ew
b1g3c0ttZmpNS21JWk1NCmRBaEFJdVh2Zmp2UnhUZTREajR5Z3hYOTdGeW9wc25WblFvUytzQU1G
MFdhZnFXYllIM0hTV1NORDgycHJQZ0YKdEtpVWk0VEcrRlZMZHBUWEUxV2pzbzVQdjhjUUJkU1FH
dXJsQzBxdlRUVG50ZlNObDlOWFVmY2tHcFNFTDAwYwprOXluYUhEekM1anZob0xNeW44b0VZMGMw
RFQ3NXpDMHNxd3h1dU1DWUxFSXdjY0xBcUxHV2pzZWs0Yk5rYldBCjJkSHpiSVAwN1MyOHdvZkQw
Sk1XMkYwT2JBPT0KLS0tLS1FTkQgQ0VSVElGSUNBVEUtLS0tLQo=");

        /// <summary>
        /// The two application management entries differ only in platform and are both unlisted, so
        /// they are reached by name or through CurrentPlatformApplicationManagement.
        /// </summary>
        public static readonly CommonApplication ApplicationManagementWin = new CommonApplication(
            "application-management-win", "Programmverwaltung", new[] { "https://update.example" }, new[] { AuthorityAppMg1 }, true, false);

        public static readonly CommonApplication ApplicationManagementLinux = new CommonApplication(
            "application-management-linux", "Programmverwaltung", new[] { "https://update.example" }, new[] { AuthorityAppMg1 }, false, false);

        public static readonly CommonApplication NextServer = new CommonApplication(
            "next-server", "QUANEDEX Lohnabzug Server", new[] { "https://update.example" }, new[] { AuthorityAppMg1 }, true, true);

        public static readonly CommonApplication NextClient = new CommonApplication(
            "next-wpf", "QUANEDEX Lohnabzug Benutzeroberfläche", new[] { "https://update.example" }, new[] { AuthorityAppMg1 }, true, true);

        public static readonly CommonApplication LohnabzugLegacy = new CommonApplication(
            "lohnabzug-legacy", "Lohnabzug (vor 2024, für Rückrechnungen)", new[] { "https://update.example" }, new[] { AuthorityAppMg1 }, true, true);

        /// <summary>
        /// Keyed by Name; a repeated name would make ToDictionary throw during type initialization.
        /// </summary>
        public static readonly Dictionary<string, CommonApplication> AllApplications = new[]
        {
            ApplicationManagementWin,
            ApplicationManagementLinux,
            NextServer,
            NextClient,
            LohnabzugLegacy
        }.ToDictionary(x => x.Name);

        /// <summary>
        /// IsApplicationManagement checks names against this sequence, so both platforms' entries
        /// count wherever the program runs.
        /// </summary>
        public static IEnumerable<CommonApplication> GetApplicationManagement()
        {
            yield return ApplicationManagementWin;
            yield return ApplicationManagementLinux;
        }

        public static CommonApplication CurrentPlatformApplicationManagement =>
            PlatformDependent.Get().IsWindows ? ApplicationManagementWin : ApplicationManagementLinux;

        public static bool IsApplicationManagement(string name)
        {
            return name != null && GetApplicationManagement().Any(x => x.Name == name);
        }

        public static IEnumerable<CommonApplication> GetListedApplications()
        {
            var isWindows = PlatformDependent.Get().IsWindows;
            // On Windows this yields the three listed Windows entries; elsewhere it yields none,
            // because the only non-Windows entry is unlisted.
            return AllApplications.Values.Where(x => x.IsWindows == isWindows && x.IsListed);
        }

        public static bool TryGetCommonApplication(string name, InstallRequestTargetType request)
        {
            // Unknown names and entries for the other platform return false and leave the request
            // untouched; a null name throws from the dictionary lookup.
            if (!AllApplications.TryGetValue(name, out var application)
                || application.IsWindows != PlatformDependent.Get().IsWindows)
            {
                return false;
            }

            request.Application = application.Name;
            // ToList gives the request its own lists, so changing them leaves the shared arrays
            // alone, although the authority byte arrays inside are the same objects.
            request.FeedUrls = application.FeedUrls.ToList();
            request.ValidAuthorities = application.Authorities.ToList();
            request.TargetPath = GetInstallPath(application);
            return true;
        }

        public static string GetInstallPath(string appName)
        {
            // The legacy entry goes to a fixed folder under the 32-bit Program Files directory
            // instead of the platform install root.
            if (appName == LohnabzugLegacy.Name)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "QUANEDEX Office");
            }

            // Example: next-server becomes a next-server subfolder under the platform's
            // TargetInstallPath.
            return Path.Combine(PlatformDependent.Get().TargetInstallPath, appName);
        }

        public static string GetInstallPath(CommonApplication value)
        {
            return GetInstallPath(value.Name);
        }
    }
}
