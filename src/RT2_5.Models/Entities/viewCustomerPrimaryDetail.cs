/*
 * Shows an RT customer with primary contact and zip, keyed by CustomerCode like Customer.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // An RT customer with the primary contact details.
    public class viewCustomerPrimaryDetail : Entity
    {
        /// <summary>
        /// The same key as Customer.CustomerCode, so a row here and a Customer row with the same
        /// code describe one customer.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long CustomerCode { get; set; }

        public long CompanyCode { get; set; }
        public string CustomerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Suffix and Zip have no field in Customer itself.
        /// </summary>
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Zip { get; set; }
    }
}
