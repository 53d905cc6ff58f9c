/*
 * Ties RT screen labels to a company, keyed by a database-generated Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // Company-specific labels of the RT screens.
    public class CompanyLabel : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// Links each label row to one company.
        /// </summary>
        public long CompanyCode { get; set; }
    }
}
