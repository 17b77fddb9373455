/*
 * Signs and verifies whole XML documents with enveloped XML-DSig signatures using RSA with
 * SHA-256. SignXml appends a Signature element to the root element that covers the entire
 * document. VerifyXml finds that element among the root's children and checks it, either against
 * one key or against each key of a KeyProviderCollection until one succeeds.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Quanedex.ApplicationManagement.Feed
{
    public static class FeedSignature
    {
        /// <summary>
        /// The standard XML-DSig identifiers for the RSA-SHA256 signature method and the SHA-256
        /// digest method.
        /// </summary>
        public const string XmlDsigRSASHA256Url = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        public const string XmlDsigSHA256Url = "http://www.w3.org/2001/04/xmlenc#sha256";

        public static void SignXml(XmlDocument xmlDoc, RSA rsaKey)
        {
            if (xmlDoc?.DocumentElement == null)
                throw new ArgumentException("xmlDoc");
            if (rsaKey == null)
                throw new ArgumentException("rsaKey");

            var signedXml = new SignedXml(xmlDoc)
            {
                SigningKey = rsaKey
            };

            if (signedXml.SignedInfo == null)
                throw new InvalidOperationException("SignedInfo war null");

            signedXml.SignedInfo.SignatureMethod = XmlDsigRSASHA256Url;

            // An empty Uri references the whole document, and the enveloped transform leaves the
            // Signature element out of the digest, so appending it afterwards keeps the signature
            // valid.
            var reference = new Reference
            {
                DigestMethod = XmlDsigSHA256Url,
                Uri = ""
            };

            var env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            signedXml.AddReference(reference);

            signedXml.ComputeSignature();

            var xmlDigitalSignature = signedXml.GetXml();
            xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
        }

        /// <summary>
        /// Returns false when no provider matches or there are none; an unsigned document throws
        /// from the single-key overload on the first provider instead of returning false.
        /// </summary>
        public static bool VerifyXml(XmlDocument xmlDoc, KeyProviderCollection keys)
        {
            foreach (var key in keys.EnumerateProviders())
            {
                if (VerifyXml(xmlDoc, key))
                    return true;
            }

            return false;
        }

        public static bool VerifyXml(XmlDocument xmlDoc, RSA key)
        {
            if (xmlDoc == null)
                throw new ArgumentException("xmlDoc");
            if (key == null)
                throw new ArgumentException("key");

            var signedXml = new SignedXml(xmlDoc);

            // Looks only at direct children of the root and matches by local name, so any
            // namespace prefix is accepted; if there are several, the first is used.
            var signatureElement = xmlDoc.SelectSingleNode("/*/*[local-name()='Signature']") as XmlElement;
            if (signatureElement == null)
                throw new CryptographicException("Das Dokument ist nicht signiert");

            signedXml.LoadXml(signatureElement);

            // Checks against the supplied key only; key information embedded in the signature is
            // not used to pick the key.
            return signedXml.CheckSignature(key);
        }
    }
}
