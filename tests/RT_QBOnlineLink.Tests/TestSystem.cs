/*
 * Shared fixture for every test. It builds the PostgreSQL database once from schema.sql and
 * truncates it on each later start. It runs one QboStandIn server on a loopback port for the whole
 * run. Each Start gets a new realm, seeded sign-in rows and a qbcredential row for that company,
 * and settings are pointed at the server. Start then replaces GlobalQB's lazy singleton and shows
 * MainFormQBO. Sql, Query and Scalar open a connection per call, while Post, Stored, Click and
 * Answer reach the server and forms. Test parallelization is disabled because all of this state is
 * static.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Npgsql;
using QboServer;
using RT_QBOnlineLink.Properties;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RT_QBOnlineLink.Tests
{
    // Test helper: a fresh database built from schema.sql, the QuickBooks Online stand-in on a free loopback
    // port, and the program signed in through MainFormQBO as Program starts it.
    internal static class TestSystem
    {
        /// <summary>
        /// Created on first use of Server and kept for the run, each Start adds a new company to it
        /// instead of starting another server.
        /// </summary>
        private static QboStandIn _server;
        private static bool _databaseBuilt;
        /// <summary>
        /// Each Start takes the next realm id so that companies in the one server never share a
        /// realm.
        /// </summary>
        private static int _nextRealm = 4620;

        public static Company Company { get; private set; }

        private static string ConnectionString => ConfigurationManager.ConnectionStrings["default"].ConnectionString;

        public static QboStandIn Server
        {
            get
            {
                if (_server == null)
                {
                    // Binding to port 0 lets the operating system pick a free port, which is read
                    // back and released for the server to use.
                    var listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                    listener.Stop();
                    _server = new QboStandIn(port);
                    _server.Start();
                }
                return _server;
            }
        }

        /// <summary>Empties the database, seeds the point-of-sale sign-in rows and a QBCredential for a new
        /// QuickBooks company, then starts MainFormQBO (which connects, signs in and loads the QBO config).</summary>
        public static MainFormQBO Start(string credentialSql = null)
        {
            ResetDatabase();
            // The token values are built from the realm, such as access-4620 for the first start.
            // StartTests relies on this to see that a refresh replaced the token.
            var realm = (_nextRealm++).ToString();
            Company = Server.AddCompany(realm, "client-" + realm, "secret-" + realm, "access-" + realm, "refresh-" + realm);
            Sql("INSERT INTO companyinfo (companyname) VALUES ('Test Store');" +
                "INSERT INTO employee (username) VALUES ('rtadmin');" +
                "INSERT INTO invgroup (displayname) VALUES ('Main');" +
                "INSERT INTO workstation (workstationname, invgroupid) VALUES ('WS1', 1);" +
                "INSERT INTO qbcredential (companycode, realmid, clientid, clientsecretkey, accesstoken, refreshtoken) " +
                $"VALUES (1, '{realm}', 'client-{realm}', 'secret-{realm}', 'access-{realm}', 'refresh-{realm}');");
            // credentialSql is a SET list such as syncpayments = true, applied to the single
            // credential row.
            if (credentialSql != null)
                Sql("UPDATE qbcredential SET " + credentialSql);

            // The program reads these settings to reach the server. Sync and memory logging are
            // turned off so a test enables them only when it needs them.
            Settings.Default["QboBaseUrl"] = Server.BaseUrl;
            Settings.Default["QboTokenUrl"] = Server.TokenUrl;
            Settings.Default.RunQbSync = false;
            Settings.Default.LogMemoryEnabled = false;

            // a new GlobalQB, as a new start of the program has
            typeof(GlobalQB).GetField("lazy", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new Lazy<GlobalQB>(() => new GlobalQB()));

            // Showing the form and pumping messages lets its start-up code connect, sign in and
            // load the credential before Start returns.
            var form = new MainFormQBO();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static void ResetDatabase()
        {
            // Pooled connections are cleared so that none outlives the drop or truncate.
            NpgsqlConnection.ClearAllPools();
            if (!_databaseBuilt)
            {
                var builder = new NpgsqlConnectionStringBuilder(ConnectionString);
                var database = builder.Database;
                builder.Database = "postgres";
                using (var con = new NpgsqlConnection(builder.ToString()))
                {
                    con.Open();
                    // WITH (FORCE) ends other sessions on the database so the drop is not blocked.
                    Exec(con, $"DROP DATABASE IF EXISTS {database} WITH (FORCE)");
                    Exec(con, $"CREATE DATABASE {database}");
                }
                // schema.sql is looked for next to the test assembly, found through its CodeBase
                // path.
                var schema = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TestSystem).Assembly.CodeBase).LocalPath), "schema.sql");
                Sql(File.ReadAllText(schema));
                _databaseBuilt = true;
                return;
            }

            var tables = string.Join(", ", Query("SELECT tablename FROM pg_tables WHERE schemaname = 'public'").Select(r => r[0]));
            // RESTART IDENTITY resets serial columns so the seeded rows get codes from 1 again.
            // Start's companycode 1 and invgroupid 1 depend on this.
            Sql($"TRUNCATE {tables} RESTART IDENTITY");
        }

        public static void Sql(string sql)
        {
            using (var con = new NpgsqlConnection(ConnectionString))
            {
                con.Open();
                Exec(con, sql);
            }
        }

        public static object[][] Query(string sql)
        {
            using (var con = new NpgsqlConnection(ConnectionString))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand(sql, con))
                using (var reader = cmd.ExecuteReader())
                {
                    var rows = new System.Collections.Generic.List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        // DBNull is turned into null so that asserts can compare empty columns
                        // with null.
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    return rows.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows.
        /// </summary>
        public static object Scalar(string sql) => Query(sql).FirstOrDefault()?[0];

        private static void Exec(NpgsqlConnection con, string sql)
        {
            using (var cmd = new NpgsqlCommand(sql, con))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Seeds the QuickBooks company by POSTing an entity, as the stand-in is seeded; returns it as stored.</summary>
        public static JObject Post(string entity, object body)
        {
            using (var client = new WebClient())
            {
                // Sends the company's current access token, which after a refresh is the new one.
                client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Company.AccessToken;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Encoding = Encoding.UTF8;
                var answer = client.UploadString($"{Server.BaseUrl}/v3/company/{Company.RealmId}/{entity.ToLowerInvariant()}",
                    JObject.FromObject(body).ToString());
                // The answer wraps the entity in a single property named after its type, so the
                // first property's value is the entity itself.
                return (JObject)JObject.Parse(answer).Properties().First().Value;
            }
        }

        /// <summary>Runs a form's button handler as a click does.</summary>
        public static void Click(Form form, string handler) =>
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });

        /// <summary>Answers "No" to every message box the action opens over the form.</summary>
        public static void Answer(Form form, Action action)
        {
            // The Windows Forms timer ticks on the UI thread inside the message loop of a modal
            // box the action opens. Every 200 ms it sets No on each other open form except
            // MainFormQBO, which closes the box.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f != form && !(f is MainFormQBO)).ToList())
                        box.DialogResult = DialogResult.No;
                };
                timer.Start();
                action();
            }
        }

        /// <summary>
        /// Returns the server's current copies of the company's entities of that type, in the order
        /// the server lists them.
        /// </summary>
        public static JObject[] Stored(string entity) => Company.Entities(entity).ToArray();
    }
}
