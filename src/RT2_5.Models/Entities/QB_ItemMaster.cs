/*
 * Caches a QuickBooks item as last read. Create adds a row that holds the company code and the
 * QuickBooks id to the PersistenceManager.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // A QuickBooks item as last read.
    public class QB_ItemMaster : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        /// <summary>
        /// Nullable in the table, yet every row made by Create has a value, because Create takes an
        /// int.
        /// </summary>
        public int? QuickBookId { get; set; }
        public string Name { get; set; }
        public string ItemType { get; set; }
        /// <summary>
        /// Null when the active state was never read.
        /// </summary>
        public bool? Active { get; set; }

        public static QB_ItemMaster Create(PersistenceManager pm, long companyCode, int quickBookId,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QB_ItemMaster
            {
                CompanyCode = companyCode,
                QuickBookId = quickBookId
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
