/*
 * Reads and creates QuickBooks vendors through QBApi. GetVendors runs a select-all Vendor query
 * and fills each vendor's MetaData from its raw row. Create_Vendor posts a body that holds only
 * DisplayName.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using EntityServices.ViewModels;
using Newtonsoft.Json.Linq;
using QBCls.Models;

namespace QBCls
{
    public static class QBVendor
    {
        public static List<Vendor> GetVendors(Vendor vendor, QBCredentialViewModel cred)
        {
            return QBApi.ReadAll<Vendor>(cred, "Vendor", "select * from Vendor", (v, row) => v.MetaData = QBApi.Meta(row["MetaData"]));
        }

        public static string Create_Vendor(NameValueCollection values, ref string CusID, QBCredentialViewModel cred)
        {
            // CusID is cleared first, so the caller gets an empty id whenever creation fails or
            // throws.
            CusID = "";
            try
            {
                var body = new JObject();
                QBApi.Put(body, "DisplayName", QBApi.Value(values, "DisplayName"));
                string syncToken = "";
                string result = QBApi.Create(cred, "Vendor", body, ref CusID, ref syncToken);
                // A "Done" result becomes "Find Vendor"; any other text, such as an error message,
                // is passed back unchanged.
                return result == "Done" ? "Find Vendor" : result;
            }
            catch (Exception ex)
            {
                CusID = "";
                return ex.Message;
            }
        }
    }
}
