/*
 * Holds one query-string key and value pair; HttpValueCollection stores a null Key for segments
 * without '='.
 */
namespace TriPos.Shared.Common
{
    public class HttpValue
    {
        public HttpValue() {}

        public HttpValue(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
	}
}
