using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Quanedex.ApplicationManagement.Configuration.V1;

namespace Quanedex.ApplicationManagement.Configuration
{
    /// <summary>
    /// Serialisiert/Deserialisiert Konfigurationsdateien und mappt sie auf interne Daten
    /// </summary>
    public static class ConfigurationSerializer
    {
        #region Private Fields

        /// <summary>
        /// Der XML-Serializer für die Application
        /// </summary>
        private static readonly XmlSerializer ApplicationTypeSerializer = new XmlSerializer(typeof(Configuration.V1.ApplicationType));

        /// <summary>
        /// Der XML-Serializer für die VersionInfo
        /// </summary>
        private static readonly XmlSerializer VersionInfoTypeSerializer = new XmlSerializer(typeof(Configuration.V1.VersionInfoType));

        /// <summary>
        /// Der XML-Serializer für die TargetContent
        /// </summary>
        private static readonly XmlSerializer TargetConfigurationTypeSerializer = new XmlSerializer(typeof(Configuration.V1.TargetConfigurationType));

        /// <summary>
        /// Der XML-Serializer für die InProgressDownload
        /// </summary>
        private static readonly XmlSerializer InProgressDownloadTypeSerializer = new XmlSerializer(typeof(Configuration.V1.InProgressDownloadType));

        /// <summary>
        /// Der XML-Serializer für die AcceptedLegalAgreements
        /// </summary>
        private static readonly XmlSerializer AcceptedLegalAgreementsTypeSerializer = new XmlSerializer(typeof(Configuration.V1.AcceptedLegalAgreementsType));

        #endregion

        #region Deserialization

        /// <summary>
        /// Deserialisiert eine Anwendungsbeschreibung
        /// </summary>
        /// <param name="input">Der Eingabestrom</param>
        public static Configuration.ApplicationType DeserializeApplicationType(Stream input)
        {
            return Mappings.Map(Deserialize<Configuration.V1.ApplicationType>(input, ApplicationTypeSerializer));
        }

        /// <summary>
        /// Deserialisiert die Versions-Metadaten
        /// </summary>
        /// <param name="input">Der Eingabestrom</param>
        public static VersionInfoType DeserializeVersionInfoType(Stream input)
        {
            return Mappings.Map(Deserialize<Configuration.V1.VersionInfoType>(input, VersionInfoTypeSerializer));
        }

        /// <summary>
        /// Deserialisiert die aktuellen Pfade, zu denen eine Anwendung verlinkt ist
        /// </summary>
        /// <param name="input">Der Eingabestrom</param>
        public static TargetConfigurationType DeserializeTargetConfigurationType(Stream input)
        {
            return Mappings.Map(Deserialize<Configuration.V1.TargetConfigurationType>(input, TargetConfigurationTypeSerializer));
        }

        /// <summary>
        /// Deserialisiert eingeplante Anwendungsdownloads
        /// </summary>
        /// <param name="input">Der Eingabestrom</param>
        public static InProgressDownloadType DeserializeInProgressDownloadType(Stream input)
        {
            return Mappings.Map(Deserialize<Configuration.V1.InProgressDownloadType>(input, InProgressDownloadTypeSerializer));
        }

        /// <summary>
        /// Deserialisiert akzeptierte rechtlich bindende Vereinbarungen
        /// </summary>
        /// <param name="input">Der Eingabestrom</param>
        public static Configuration.AcceptedLegalAgreementsType DeserializeAcceptedLegalAgreementsType(Stream input)
        {
            return Mappings.Map(Deserialize<Configuration.V1.AcceptedLegalAgreementsType>(input, AcceptedLegalAgreementsTypeSerializer));
        }

        #endregion

        #region Serialization

        #region Serialize

        /// <summary>
        /// Serialisiert eine Anwendungsbeschreibung
        /// </summary>
        /// <param name="output">Der Ausgabestrom</param>
        /// <param name="value">Die zu serialisierenden Serialisieren</param>
        public static void Serialize(Stream output, Configuration.ApplicationType value)
        {
            Serialize(output, ApplicationTypeSerializer, Mappings.Map(value));
        }

        /// <summary>
        /// Serialisiert Versions-Metadaten
        /// </summary>
        /// <param name="output">Der Ausgabestrom</param>
        /// <param name="value">Die zu serialisierenden Serialisieren</param>
        public static void Serialize(Stream output, VersionInfoType value)
        {
            Serialize(output, VersionInfoTypeSerializer, Mappings.Map(value));
        }

        /// <summary>
        /// Serialisiert aktuelle Verknüpfungspfade
        /// </summary>
        /// <param name="output">Der Ausgabestrom</param>
        /// <param name="value">Die zu serialisierenden Serialisieren</param>
        public static void Serialize(Stream output, TargetConfigurationType value)
        {
            Serialize(output, TargetConfigurationTypeSerializer, Mappings.Map(value));
        }

        /// <summary>
        /// Serialisiert eingeplante Anwendungsdownloads
        /// </summary>
        /// <param name="output">Der Ausgabestrom</param>
        /// <param name="value">Die zu serialisierenden Serialisieren</param>
        public static void Serialize(Stream output, InProgressDownloadType value)
        {
            Serialize(output, InProgressDownloadTypeSerializer, Mappings.Map(value));
        }

        /// <summary>
        /// Serialisiert akzeptierte rechtlich bindende Vereinbarungen
        /// </summary>
        /// <param name="output">Der Ausgabestrom</param>
        /// <param name="value">Die zu serialisierenden Serialisieren</param>
        public static void Serialize(Stream output, AcceptedLegalAgreementsType value)
        {
            Serialize(output, AcceptedLegalAgreementsTypeSerializer, Mappings.Map(value));
        }

        #endregion

        #region XML Utility-Methoden

        private static T Deserialize<T>(Stream input, XmlSerializer serializer)
        {
            using (var reader = new XmlTextReader(input) { XmlResolver = null })
            {
                return (T) (serializer.Deserialize(reader) ?? throw new Exception("Eingabedaten waren null"));
            }
        }

        private static void Serialize(Stream output, XmlSerializer serializer, object data)
        {
            using (var writer = XmlWriter.Create(output, XmlUtils.WriterSettings))
            {
                serializer.Serialize(writer, data);
            }
        }

        #endregion
        #endregion
    }
}
