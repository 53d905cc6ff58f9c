/*
 * Caches a QuickBooks account as last read. Create adds a row that holds only the company code to
 * the PersistenceManager.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // A QuickBooks account as last read.
    public class QB_AccountMaster : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        /// <summary>
        /// The QuickBooks id as a number; null until set, because Create does not take it.
        /// </summary>
        public int? QuickBookId { get; set; }
        public string Name { get; set; }
        public string AccountType { get; set; }
        public string AccountSubType { get; set; }
        /// <summary>
        /// Nullable, so an account whose active state was never read is null rather than false.
        /// </summary>
        public bool? Active { get; set; }

        public static QB_AccountMaster Create(PersistenceManager pm, long companyCode,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QB_AccountMaster
            {
                CompanyCode = companyCode
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
