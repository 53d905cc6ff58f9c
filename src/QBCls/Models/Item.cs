/*
 * QuickBooks item fields; the JSON field Type is read into ItemType through the JsonProperty
 * attribute.
 */
using Newtonsoft.Json;

namespace QBCls.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Name { get; set; }
        [JsonProperty("Type")]
        public string ItemType { get; set; }
        public bool Active { get; set; }
    }
}
