using System;
using EntityServices.Models;
using RT2_5.Models;

namespace EntityServices.Utilities
{
    public static class ArAuditUtility
    {
        // A new (Added) audit record of a change to the customer's AR balance. The customer's
        // ARBalance is left as it is: the caller sets it to the record's ResultingBalance.
        public static ArAudit CreateArAuditRecord(ArAuditParams p)
        {
            var customer = p.Customer;
            var initialBalance = customer.ARBalance ?? 0M;

            var arAudit = ArAudit.Create(p.PersistenceManager, customer.CustomerCode, p.Logger, p.LoggingLevel);
            arAudit.CompanyCode = customer.CompanyCode;
            arAudit.CustomerCode = customer.CustomerCode;
            arAudit.InitialBalance = initialBalance;
            arAudit.ChargeAmount = p.ChargeAmount;
            arAudit.PaymentAmount = p.PaymentAmount;
            arAudit.ResultingBalance = initialBalance + p.ChargeAmount - p.PaymentAmount;
            arAudit.InvGroupId = p.InvGroupId;
            arAudit.WorkstationId = p.WorkstationId;
            arAudit.EmployeeId = p.EmployeeId;
            arAudit.TransactionId = null;
            arAudit.LocalTimeStamp = DateTime.Now;
            arAudit.NonTransTypeId = p.ArNonTransType;
            return arAudit;
        }
    }
}
