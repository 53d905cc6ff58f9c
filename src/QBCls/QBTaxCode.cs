/*
 * Reads QuickBooks tax codes for the given credentials by handing QBApi.ReadAll the entity name
 * TaxCode and a select-all query.
 */
using System.Collections.Generic;
using EntityServices.ViewModels;
using QBCls.Models;

namespace QBCls
{
    public static class QBTaxCode
    {
        public static List<TaxCode> GetItem(TaxCode taxCode, QBCredentialViewModel cred)
        {
            return QBApi.ReadAll<TaxCode>(cred, "TaxCode", "select * from TaxCode");
        }
    }
}
