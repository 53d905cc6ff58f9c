/*
 * Id, name and active flag of a QuickBooks tax code.
 */
namespace QBCls.Models
{
    public class TaxCode
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
