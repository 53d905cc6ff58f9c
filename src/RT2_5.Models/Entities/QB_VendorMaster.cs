/*
 * Caches a QuickBooks vendor as last read: name parts, contact fields and one address. Create adds
 * a row that holds the company code and the QuickBooks id to the PersistenceManager.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // A QuickBooks vendor as last read.
    public class QB_VendorMaster : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        /// <summary>
        /// Nullable in the table, yet every row made by Create has a value, because Create takes an
        /// int.
        /// </summary>
        public int? QuickBookId { get; set; }
        /// <summary>
        /// Title, GivenName, FamilyName and Suffix make up the person name; CompanyName and
        /// DisplayName are separate names.
        /// </summary>
        public string Title { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string DisplayName { get; set; }
        public string Mobile { get; set; }
        public string PrimaryPhone { get; set; }
        public string PrimaryEmailAddr { get; set; }
        /// <summary>
        /// Line1 to PostalCode make up the one address kept; there is no state field.
        /// </summary>
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        /// <summary>
        /// Null when the active state was never read.
        /// </summary>
        public bool? Active { get; set; }

        /// <summary>
        /// Only the company code and id are set; every name, contact and address field stays null.
        /// </summary>
        public static QB_VendorMaster Create(PersistenceManager pm, long companyCode, int quickBookId,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QB_VendorMaster
            {
                CompanyCode = companyCode,
                QuickBookId = quickBookId
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
