/*
 * Returns all QuickBooks accounts by running an unfiltered Account query through QBApi.ReadAll.
 */
using System.Collections.Generic;
using EntityServices.ViewModels;
using QBCls.Models;

namespace QBCls
{
    public static class QBAccount
    {
        public static List<Account> GetAccounts(Account account, QBCredentialViewModel cred)
        {
            return QBApi.ReadAll<Account>(cred, "Account", "select * from Account");
        }
    }
}
