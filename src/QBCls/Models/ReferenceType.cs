/*
 * A name and value pair, with lower-case property names as in a QuickBooks reference object.
 */
namespace QBCls.Models
{
    public class ReferenceType
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
