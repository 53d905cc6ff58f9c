/*
 * Bundles the inputs of ArAuditUtility.CreateArAuditRecord. The persistence manager, customer and
 * logger are fixed at construction; the amounts and ids are set afterwards and copied onto the new
 * audit record.
 */
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;

namespace EntityServices.Models
{
    // What an AR audit record is made from: a customer's balance change.
    public class ArAuditParams
    {
        public ArAuditParams(PersistenceManager pm, Customer customer, ILoggingService logger)
        {
            PersistenceManager = pm;
            Customer = customer;
            Logger = logger;
        }

        public PersistenceManager PersistenceManager { get; }

        public Customer Customer { get; }

        public ILoggingService Logger { get; }

        /// <summary>
        /// Added to the initial balance, while PaymentAmount is subtracted: 100 + 25 - 40 gives a
        /// resulting balance of 85.
        /// </summary>
        public decimal ChargeAmount { get; set; }

        public decimal PaymentAmount { get; set; }

        public long InvGroupId { get; set; }

        public long WorkstationId { get; set; }

        public long EmployeeId { get; set; }

        public string LoggingLevel { get; set; }

        public int ArNonTransType { get; set; }
    }
}
