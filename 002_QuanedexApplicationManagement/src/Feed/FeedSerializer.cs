/*
 * Converts the feed's domain types to and from signed XML, going through the V1 serialized types
 * by way of Mappings.Map. Deserializing loads the whole stream into an XmlDocument, checks its
 * signature against the key providers when keys are given, and then reads the V1 type from that
 * document. Serializing writes the V1 object into a fresh document, appends an enveloped
 * signature, and only then writes the document to the output. The four XmlSerializer instances are
 * created once and shared by all calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using ChannelContentTypeV1 = Quanedex.ApplicationManagement.Feed.V1.ChannelContentType;
using VersionContentTypeV1 = Quanedex.ApplicationManagement.Feed.V1.VersionContentType;
using FeedTypeV1 = Quanedex.ApplicationManagement.Feed.V1.FeedType;
using LocalFeedTypeV1 = Quanedex.ApplicationManagement.Feed.V1.LocalFeedType;

namespace Quanedex.ApplicationManagement.Feed
{
    public static class FeedSerializer
    {
        private static readonly XmlSerializer ChannelContentTypeSerializer =
            new XmlSerializer(typeof(ChannelContentTypeV1));

        private static readonly XmlSerializer VersionContentTypeSerializer =
            new XmlSerializer(typeof(VersionContentTypeV1));

        private static readonly XmlSerializer FeedTypeSerializer = new XmlSerializer(typeof(FeedTypeV1));

        private static readonly XmlSerializer LocalFeedTypeSerializer = new XmlSerializer(typeof(LocalFeedTypeV1));

        public static ChannelContentType DeserializeChannelContentType(Stream input, KeyProviderCollection keys)
        {
            return Mappings.Map(Deserialize<ChannelContentTypeV1>(input, keys, ChannelContentTypeSerializer));
        }

        public static VersionContentType DeserializeVersionContentType(Stream input, KeyProviderCollection keys)
        {
            return Mappings.Map(Deserialize<VersionContentTypeV1>(input, keys, VersionContentTypeSerializer));
        }

        public static FeedType DeserializeFeedType(Stream input, KeyProviderCollection keys)
        {
            return Mappings.Map(Deserialize<FeedTypeV1>(input, keys, FeedTypeSerializer));
        }

        public static LocalFeedType DeserializeLocalFeedType(Stream input, KeyProviderCollection keys)
        {
            return Mappings.Map(Deserialize<LocalFeedTypeV1>(input, keys, LocalFeedTypeSerializer));
        }

        public static void Serialize(Stream output, RSA key, ChannelContentType value)
        {
            Serialize(output, key, ChannelContentTypeSerializer, Mappings.Map(value));
        }

        public static void Serialize(Stream output, RSA key, VersionContentType value)
        {
            Serialize(output, key, VersionContentTypeSerializer, Mappings.Map(value));
        }

        public static void Serialize(Stream output, RSA key, FeedType value)
        {
            Serialize(output, key, FeedTypeSerializer, Mappings.Map(value));
        }

        public static void Serialize(Stream output, RSA key, LocalFeedType value)
        {
            Serialize(output, key, LocalFeedTypeSerializer, Mappings.Map(value));
        }

        /// <summary>
        /// Passing null keys skips signature checking entirely; otherwise a failed check throws
        /// before any deserialization, and an unsigned document makes FeedSignature.VerifyXml
        /// throw.
        /// </summary>
        private static T Deserialize<T>(Stream input, KeyProviderCollection keys, XmlSerializer serializer)
        {
            var doc = new XmlDocument();
            doc.Load(input);
            if (keys != null && !FeedSignature.VerifyXml(doc, keys))
                throw new CryptographicException("Invalid signature");

            using (var reader = new XmlNodeReader(doc))
                return (T) (serializer.Deserialize(reader) ?? throw new Exception("Eingabedaten waren null"));
        }

        /// <summary>
        /// Disposing the navigator writer finishes the serialized content in doc before signing,
        /// and the document is written out only after the signature has been appended.
        /// </summary>
        private static void Serialize(Stream output, RSA key, XmlSerializer serializer, object data)
        {
            var doc = new XmlDocument();
            using (var writer = doc.CreateNavigator().AppendChild())
                serializer.Serialize(writer, data);

            FeedSignature.SignXml(doc, key);

            using (var writer = XmlWriter.Create(output, XmlUtils.WriterSettings))
                doc.WriteTo(writer);
        }
    }
}
