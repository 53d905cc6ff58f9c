/*
 * Returns all QuickBooks items by running an unfiltered Item query through QBApi.ReadAll.
 */
using System.Collections.Generic;
using EntityServices.ViewModels;
using QBCls.Models;

namespace QBCls
{
    public static class QBItem
    {
        public static List<Item> GetItem_All(Item item, QBCredentialViewModel cred)
        {
            return QBApi.ReadAll<Item>(cred, "Item", "select * from Item");
        }
    }
}
