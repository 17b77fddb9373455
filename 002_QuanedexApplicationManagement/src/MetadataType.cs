/*
 * Holds one key and value pair of text, both settable after construction.
 */
namespace Quanedex.ApplicationManagement
{
    public class MetadataType
    {
        public MetadataType(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
