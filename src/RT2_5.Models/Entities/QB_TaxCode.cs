/*
 * Caches a QuickBooks tax code as last read. Create adds a row that holds the company code and the
 * text id to the PersistenceManager.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // A QuickBooks tax code as last read (tax code ids need not be numbers).
    public class QB_TaxCode : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        /// <summary>
        /// A string, unlike the int ids of the account, item and vendor caches.
        /// </summary>
        public string QuickBookId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Null when the active state was never read.
        /// </summary>
        public bool? Active { get; set; }

        /// <summary>
        /// The id is stored as given, so an empty string stays empty.
        /// </summary>
        public static QB_TaxCode Create(PersistenceManager pm, long companyCode, string quickBookId,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QB_TaxCode
            {
                CompanyCode = companyCode,
                QuickBookId = quickBookId
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
