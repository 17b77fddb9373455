/*
 * Shared XmlWriter settings that write UTF-8 and leave the underlying stream open when the writer
 * closes.
 */
using System.Xml;

namespace Quanedex.ApplicationManagement;

public static class XmlUtils
{
    public static readonly XmlWriterSettings WriterSettings = new()
    {
        Encoding = System.Text.Encoding.UTF8,
        CloseOutput = false
    };
}
