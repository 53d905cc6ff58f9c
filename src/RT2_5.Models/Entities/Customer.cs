/*
 * Stores an RT customer's ids, name parts, contact fields and AR balance as an IdeaBlade entity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // An RT (point-of-sale) customer.
    public class Customer : Entity
    {
        /// <summary>
        /// CustomerCode is the generated database key; CustomerId is a separate string id.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long CustomerCode { get; set; }

        public long CompanyCode { get; set; }
        public string CustomerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string CustomerCompany { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Nullable, so a customer with no recorded AR balance reads as null rather than 0.
        /// </summary>
        public decimal? ARBalance { get; set; }
    }
}
