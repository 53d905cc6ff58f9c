/*
 * Holds the RT company's name and cost precision, keyed by a database-generated CompanyCode.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    // The RT company.
    public class CompanyInfo : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long CompanyCode { get; set; }

        public string CompanyName { get; set; }
        /// <summary>
        /// The number of decimal places for cost figures.
        /// </summary>
        public int CostDecimalPlaces { get; set; }
    }
}
