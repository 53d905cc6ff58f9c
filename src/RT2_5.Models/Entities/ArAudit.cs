/*
 * Records one change to an RT customer's AR balance as an IdeaBlade entity. Create builds a row
 * that holds only the customer code and registers it with the PersistenceManager, so the row is
 * inserted on that manager's next save.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // One change of an RT customer's AR balance: a charge or a payment, with the balance before and after.
    public class ArAudit : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        public long CustomerCode { get; set; }
        /// <summary>
        /// InitialBalance and ResultingBalance may be null, while ChargeAmount and PaymentAmount
        /// are plain decimals that default to 0.
        /// </summary>
        public decimal? InitialBalance { get; set; }
        public decimal ChargeAmount { get; set; }
        public decimal PaymentAmount { get; set; }
        public decimal? ResultingBalance { get; set; }
        public long InvGroupId { get; set; }
        public long WorkstationId { get; set; }
        public long EmployeeId { get; set; }
        /// <summary>
        /// Nullable, so a balance change with no sale transaction can still be stored.
        /// </summary>
        public long? TransactionId { get; set; }
        public DateTime LocalTimeStamp { get; set; }
        public int? NonTransTypeId { get; set; }

        /// <summary>
        /// Only CustomerCode is set here. Every other field keeps its type default until the caller
        /// fills it, for example 0 for CompanyCode and DateTime.MinValue for LocalTimeStamp.
        /// </summary>
        public static ArAudit Create(PersistenceManager pm, long customerCode,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new ArAudit
            {
                CustomerCode = customerCode
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
