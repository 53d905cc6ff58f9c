/*
 * Maps rows of RT customers per store, keyed by a database-generated Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // RT customers per store.
    public class viewCustomerByStore : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// The company the row belongs to.
        /// </summary>
        public long CompanyCode { get; set; }
    }
}
