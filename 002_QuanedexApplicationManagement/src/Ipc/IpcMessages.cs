/*
 * Frames the V1 request and response documents on the pipe: a 32-bit little-endian length, then
 * that many bytes of UTF-8 XML. The length tells where a document ends, which XML text on a
 * continuous stream cannot.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Quanedex.ApplicationManagement.Ipc
{
    internal static class IpcMessages
    {
        private const int MaxLength = 64 * 1024 * 1024;

        private static readonly XmlSerializer RequestSerializer = new XmlSerializer(typeof(V1.RequestType));
        private static readonly XmlSerializer ResponseSerializer = new XmlSerializer(typeof(V1.ResponseType));

        /// <summary>
        /// Control characters, e.g. in exception messages, are written as character references
        /// instead of failing the message.
        /// </summary>
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings
        {
            Encoding = XmlUtils.WriterSettings.Encoding,
            CloseOutput = false,
            CheckCharacters = false,
        };

        private static readonly XmlReaderSettings ReaderSettings = new XmlReaderSettings
        {
            CheckCharacters = false,
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
        };

        public static void Write(Stream stream, V1.RequestType request) => Write(stream, RequestSerializer, request);

        public static void Write(Stream stream, V1.ResponseType response) => Write(stream, ResponseSerializer, response);

        /// <summary>Null at the end of the stream.</summary>
        public static V1.RequestType? ReadRequest(Stream stream) => (V1.RequestType?)Read(stream, RequestSerializer);

        /// <summary>Null at the end of the stream.</summary>
        public static V1.ResponseType? ReadResponse(Stream stream) => (V1.ResponseType?)Read(stream, ResponseSerializer);

        private static void Write(Stream stream, XmlSerializer serializer, object message)
        {
            var body = new MemoryStream();
            using (var writer = XmlWriter.Create(body, WriterSettings))
            {
                serializer.Serialize(writer, message);
            }

            var length = (int)body.Length;
            stream.Write(new[] { (byte)length, (byte)(length >> 8), (byte)(length >> 16), (byte)(length >> 24) }, 0, 4);
            stream.Write(body.GetBuffer(), 0, length);
            stream.Flush();
        }

        private static object? Read(Stream stream, XmlSerializer serializer)
        {
            var header = new byte[4];
            if (!ReadExactly(stream, header))
            {
                return null;
            }

            var length = header[0] | header[1] << 8 | header[2] << 16 | header[3] << 24;
            if (length <= 0 || length > MaxLength)
            {
                throw new InvalidDataException("Ungültige Nachrichtenlänge " + length);
            }

            var body = new byte[length];
            if (!ReadExactly(stream, body))
            {
                throw new EndOfStreamException("Nachricht unvollständig");
            }

            using var reader = XmlReader.Create(new MemoryStream(body), ReaderSettings);
            return serializer.Deserialize(reader);
        }

        /// <summary>False if the stream ends before the first byte.</summary>
        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            var offset = 0;
            while (offset < buffer.Length)
            {
                var read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read == 0)
                {
                    if (offset == 0)
                    {
                        return false;
                    }

                    throw new EndOfStreamException("Nachricht unvollständig");
                }

                offset += read;
            }

            return true;
        }
    }
}
