/*
 * Reads QuickBooks customers and creates new ones. GetCustomers builds a query, limited to records
 * changed since a given time when one is set, and QBApi.ReadAll fills each Customer, with MetaData
 * taken from each row. Create_Customer turns name-value input into the body of a new customer,
 * adding phone, email and bill address objects only when their values are given.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using EntityServices.ViewModels;
using Newtonsoft.Json.Linq;
using QBCls.Models;

namespace QBCls
{
    public static class QBCustomer
    {
        // Customers changed since customer.MetaData.LastUpdatedTime (all when it is null).
        public static List<Customer> GetCustomers(Customer customer, QBCredentialViewModel cred)
        {
            string select = "select * from Customer";
            DateTime? since = customer?.MetaData?.LastUpdatedTime;
            if (since.HasValue)
            {
                // The comparison is inclusive, so a customer updated exactly at the given time is
                // read again.
                select += " where MetaData.LastUpdatedTime >= " + QBApi.QueryTime(since.Value);
            }
            return QBApi.ReadAll<Customer>(cred, "Customer", select, (c, row) => c.MetaData = QBApi.Meta(row["MetaData"]));
        }

        // Keys: DisplayName, FirstName, LastName, Email, Phone, CompanyName, BillAddr/BLine1, BLine2, BCity, BState, BPostalCode, BCountry.
        public static string Create_Customer(NameValueCollection values, ref string CusID, QBCredentialViewModel cred)
        {
            // Cleared first and again on an exception, so a thrown error never leaves an id from
            // an earlier call.
            CusID = "";
            try
            {
                var body = new JObject();
                QBApi.Put(body, "DisplayName", QBApi.Value(values, "DisplayName"));
                QBApi.Put(body, "GivenName", QBApi.Value(values, "FirstName"));
                QBApi.Put(body, "FamilyName", QBApi.Value(values, "LastName"));
                QBApi.Put(body, "CompanyName", QBApi.Value(values, "CompanyName"));
                if (QBApi.Value(values, "Phone") != null)
                {
                    body["PrimaryPhone"] = new JObject { ["FreeFormNumber"] = QBApi.Value(values, "Phone") };
                }
                if (QBApi.Value(values, "Email") != null)
                {
                    body["PrimaryEmailAddr"] = new JObject { ["Address"] = QBApi.Value(values, "Email") };
                }
                // An address is sent when BillAddr or BLine1 is given; BLine1 takes precedence for
                // Line1, so BillAddr serves only as a fallback.
                if (QBApi.Value(values, "BillAddr") != null || QBApi.Value(values, "BLine1") != null)
                {
                    var address = new JObject();
                    QBApi.Put(address, "Line1", QBApi.Value(values, "BLine1") ?? QBApi.Value(values, "BillAddr"));
                    QBApi.Put(address, "Line2", QBApi.Value(values, "BLine2"));
                    QBApi.Put(address, "City", QBApi.Value(values, "BCity"));
                    QBApi.Put(address, "CountrySubDivisionCode", QBApi.Value(values, "BState"));
                    QBApi.Put(address, "PostalCode", QBApi.Value(values, "BPostalCode"));
                    QBApi.Put(address, "Country", QBApi.Value(values, "BCountry"));
                    body["BillAddr"] = address;
                }
                string syncToken = "";
                string result = QBApi.Create(cred, "Customer", body, ref CusID, ref syncToken);
                // A create that QBApi.Create reports as "Done" is returned as "Find Customer";
                // every other result passes through unchanged.
                return result == "Done" ? "Find Customer" : result;
            }
            catch (Exception ex)
            {
                CusID = "";
                return ex.Message;
            }
        }
    }
}
