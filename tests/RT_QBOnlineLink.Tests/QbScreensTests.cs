/*
 * Drives the two configuration screens through their property grids as a user would. Forms are
 * shown and pumped with Application.DoEvents. Grid rows are found by property name by climbing
 * from the selected item to the root and then walking every descendant. Values are set through the
 * grid item's SetValue, so the forms' change handlers run, and button handlers are invoked by
 * reflection through TestSystem.Click. The config test covers admin-only rows, saving to
 * qbcredential and settings, and the authentication launch. The mapping test covers list pulls,
 * the tender rules and a save that gets past one refused write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RT_QBOnlineLink.Config;
using RT_QBOnlineLink.Enums;
using RT_QBOnlineLink.Properties;
using Xunit;

namespace RT_QBOnlineLink.Tests
{
    public class QbScreensTests
    {
        [Fact]
        public void ConfigFormShowsHidesSavesAndAuthenticates()
        {
            using (TestSystem.Start("syncpayments = true, lastsyncartime = '2024-03-01 08:00'"))
            {
                // With a user name other than rtadmin, the form leaves out the admin-only rows,
                // and Item then reports them as null.
                GlobalPM.Instance.Employee.UserName = "clerk";
                using (var clerkForm = Open(new QBOnlineConfigForm()))
                {
                    Assert.Null(Item(clerkForm, "SyncFromAppArPull"));
                    Assert.Null(Item(clerkForm, "LogMemoryEnabled"));
                }
                GlobalPM.Instance.Employee.UserName = "rtadmin";

                using (var form = Open(new QBOnlineConfigForm()))
                {
                    var cred = GlobalQB.Instance.QBCredential;
                    Assert.Equal(cred.RealmId, Item(form, "RealmId").Value);
                    Assert.Equal(cred.SyncPayments, Item(form, "SyncPayments").Value);
                    // LastSyncArTime was seeded through Start's credential SQL, so the grid must
                    // show the loaded database value.
                    Assert.Equal(cred.LastSyncArTime, Item(form, "LastSyncArTime").Value);
                    Assert.NotNull(Item(form, "SyncFromAppArPull"));

                    // The new AR time is three days after the seeded one, so the saved value is
                    // sure to differ from what was loaded.
                    var arTime = cred.LastSyncArTime.Value.AddDays(3);
                    var interval = Settings.Default.LogMemoryIntervalMinutes;
                    Edit(form, "RealmId", "9130");
                    Edit(form, "SyncFromAppDailySum", true);
                    Edit(form, "LastSyncArTime", arTime);
                    Edit(form, "LogMemoryIntervalMinutes", interval + 5);
                    // The view model is kept so the test can check that saving replaces it instead
                    // of changing it in place.
                    var vm = GlobalQB.Instance.QBCredentialVM;
                    try
                    {
                        // The handler runs synchronously, so the database row and settings can be
                        // read straight after it returns.
                        TestSystem.Click(form, "btnSave_Click");
                        var row = TestSystem.Query("SELECT realmid, syncfromappdailysum, lastsyncartime FROM qbcredential")[0];
                        Assert.Equal(new object[] { "9130", true, arTime }, row);
                        Assert.Equal(interval + 5, Settings.Default.LogMemoryIntervalMinutes);
                        Assert.NotSame(vm, GlobalQB.Instance.QBCredentialVM);
                        Assert.Equal("9130", GlobalQB.Instance.QBCredentialVM.RealmId);
                    }
                    finally
                    {
                        // The interval is a user setting persisted by Save, so it is put back even
                        // when an assert above fails.
                        Settings.Default.LogMemoryIntervalMinutes = interval;
                        Settings.Default.Save();
                    }

                    // GetTempFileName creates the file, and deleting it leaves a free path whose
                    // appearance shows that the launched browser program ran.
                    var log = Path.GetTempFileName();
                    File.Delete(log);
                    var browsers = Browsers();
                    // Putting the Browsers folder first on PATH makes the launch resolve to the
                    // programs there, which write the URL they receive to the file named by the
                    // log variable set next.
                    Environment.SetEnvironmentVariable("PATH", browsers + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
                    Environment.SetEnvironmentVariable("BROWSER_STANDIN_LOG", log);
                    // The license company id is expected to be appended to the redirect URL, here
                    // as ?id=57.
                    GlobalPM.Instance.LicenseCompanyId = 57;
                    Edit(form, "AuthBrowser", AuthBrowserService.GetTypeList().Single(b => b.Id == (int)AuthBrowserEnum.Chrome));
                    TestSystem.Click(form, "btnAuthenticateQb_Click");
                    // The loop polls up to 50 times at 100 ms, about five seconds, because the
                    // browser runs as a separate process.
                    for (var i = 0; i < 50 && !File.Exists(log); i++)
                        Thread.Sleep(100);
                    Assert.Equal(Item(form, "QbRedirectUrl").Value + "?id=57", File.ReadAllText(log).Trim());
                    File.Delete(log);
                }
            }
        }

        [Fact]
        public void MappingFormListsPullsAppliesTenderRuleAndSaves()
        {
            using (TestSystem.Start())
            {
                // Items, tax codes and vendors are seeded straight into local tables. Accounts are
                // only posted to QuickBooks, so the AR account list starts with just the blank
                // entry.
                TestSystem.Sql("INSERT INTO qb_itemmaster (quickbookid, name) VALUES (31, 'AR Charge');" +
                               "INSERT INTO qb_taxcode (quickbookid, name) VALUES ('TAX', 'State Tax');" +
                               "INSERT INTO qb_vendormaster (quickbookid, displayname) VALUES (44, 'Acme Supply');");
                TestSystem.Post("Account", new { Name = "Cash Drawer", AccountType = "Bank", AccountSubType = "CashOnHand" });
                TestSystem.Post("Account", new { Name = "Tender Clearing", AccountType = "Other Current Asset", AccountSubType = "OtherCurrentAssets" });

                using (var form = Open(new QBOnlineMappingForm()))
                {
                    // Each drop-down begins with an empty choice before the stored names.
                    Assert.Equal(new[] { "", "AR Charge" }, Choices(form, "QbSalesItemId"));
                    Assert.Equal(new[] { "", "State Tax" }, Choices(form, "QbTaxId"));
                    Assert.Equal(new[] { "", "Acme Supply" }, MapVendorService.GetTypeList().Select(v => v.Name));
                    Assert.Equal(new[] { "" }, Choices(form, "ArAccount"));

                    // GetAccounts pulls the two posted accounts into qb_accountmaster and refills
                    // the form's account list.
                    TestSystem.Click(form, "btnGetAccounts_Click");
                    var stored = TestSystem.Stored("Account").Select(a => (string)a["Id"] + " " + a["Name"]).ToArray();
                    Assert.Equal(stored, TestSystem.Query("SELECT quickbookid || ' ' || name FROM qb_accountmaster ORDER BY quickbookid").Select(r => (string)r[0]));
                    // Skip(1) drops the blank first entry of the binding list.
                    var listed = ((BindingSource)Field(form, "bsAccounts")).List.Cast<MapAccountItem>().Skip(1);
                    Assert.Equal(stored, listed.Select(a => a.Id + " " + a.Name));
                    Assert.Equal(new[] { "" }.Concat(listed.Select(a => a.Name)), Choices(form, "ArAccount"));

                    var props = (QBCredMappingProperties)Field(form, "_properties");
                    // The list follows id order, as asserted above, so the first entry is the cash
                    // account and the last is the clearing account, in the order they were posted.
                    var cash = listed.First().Id;
                    var clearing = listed.Last().Id;
                    Edit(form, "CashCreditAccount", Choice(form, "CashCreditAccount", "Cash Drawer"));
                    // Choosing lump-sum tenders clears the cash credit account just chosen and
                    // turns breakdown off.
                    Edit(form, "TendersSendLumpSum", true);
                    Assert.Equal("", props.CashCreditAccount);
                    Assert.False(props.TendersSendBreakdown);
                    Edit(form, "TendersAccount", Choice(form, "TendersAccount", "Tender Clearing"));
                    Assert.Equal(clearing, props.TendersAccount);
                    // Choosing breakdown clears the tender account set under lump sum and turns
                    // lump sum off, so the two flags are not left on together.
                    Edit(form, "TendersSendBreakdown", true);
                    Assert.Equal("", props.TendersAccount);
                    Assert.False(props.TendersSendLumpSum);

                    Edit(form, "ArAccount", Choice(form, "ArAccount", "Cash Drawer"));
                    Edit(form, "CashDebitAccount", Choice(form, "CashDebitAccount", "Tender Clearing"));
                    Edit(form, "QbSalesItemId", Choice(form, "QbSalesItemId", "AR Charge"));
                    // the first write is refused as a dropped connection is: the retried save is the one reported
                    TestSystem.Sql("CREATE SEQUENCE refuse_once; CREATE FUNCTION refuse_once() RETURNS trigger AS $$ BEGIN " +
                        "IF nextval('refuse_once') = 1 THEN RAISE EXCEPTION 'The request was aborted'; END IF; RETURN NEW; END $$ LANGUAGE plpgsql; " +
                        "CREATE TRIGGER refuse_once BEFORE UPDATE ON qbcredential FOR EACH ROW EXECUTE FUNCTION refuse_once();");
                    try
                    {
                        // Answer's timer clicks No on any message box that opens during the save,
                        // so the save can run on without a user.
                        TestSystem.Answer(form, () => TestSystem.Click(form, "btnSave_Click"));
                    }
                    finally
                    {
                        // ResetDatabase only truncates tables, so the trigger, function and
                        // sequence would otherwise remain for later tests. Dropping them in
                        // finally covers a failing save too.
                        TestSystem.Sql("DROP TRIGGER refuse_once ON qbcredential; DROP FUNCTION refuse_once(); DROP SEQUENCE refuse_once;");
                    }
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    var row = TestSystem.Query("SELECT araccountid, cashdebitaccountid, itemid, tendersaccountid FROM qbcredential")[0];
                    // tendersaccountid is empty because breakdown cleared it, and itemid is the
                    // seeded id 31 held as text.
                    Assert.Equal(new object[] { cash, clearing, "31", "" }, row);
                }
            }
        }

        /// <summary>
        /// Shows the form and pumps pending messages so that its Load handler has run and the grid
        /// is filled before the test reads it.
        /// </summary>
        private static T Open<T>(T form) where T : Form
        {
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Climbs from the test's base directory until it finds a folder that contains
        /// stubs/Browsers, and returns that path.
        /// </summary>
        private static string Browsers()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "Browsers")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "Browsers");
        }

        private static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        // The row of the property grid (the WinForms PropertyGrid inside the form's PropertyGridControl) showing a property.
        private static GridItem Item(Form form, string property)
        {
            // Find checks direct children first and then searches each child in turn.
            var grid = Find<PropertyGrid>(form);
            var root = grid.SelectedGridItem;
            // Climbing from the selected item reaches the grid's root, from which every row can be
            // walked. When nothing is selected, null is returned.
            while (root?.Parent != null)
                root = root.Parent;
            return root == null ? null : All(root).FirstOrDefault(i => i.PropertyDescriptor?.Name == property);
        }

        /// <summary>
        /// Lists an item and then all its descendants, parents before children, so category rows
        /// and nested properties are searched too.
        /// </summary>
        private static IEnumerable<GridItem> All(GridItem item) => new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(All));

        private static T Find<T>(Control parent) where T : Control =>
            parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);

        // Sets a row's value as the grid does when the user edits it (which raises CellValueChanged).
        private static void Edit(Form form, string property, object value)
        {
            var item = Item(form, property);
            var args = new[] { value, null };
            // Uses the SetValue overload on the item's runtime type that takes the value and an
            // out error message. The second array slot receives that message, which is shown if
            // the set fails.
            Assert.True((bool)item.GetType().GetMethod("SetValue", new[] { typeof(object), typeof(string).MakeByRefType() }).Invoke(item, args), (string)args[1]);
        }

        private static IEnumerable<object> DropDown(Form form, string property)
        {
            var item = Item(form, property);
            // The property's type converter supplies the standard values, which is the list the
            // grid's drop-down shows; no context is passed.
            return item.PropertyDescriptor.Converter.GetStandardValues(null).Cast<object>();
        }

        private static IEnumerable<string> Choices(Form form, string property) =>
            DropDown(form, property).Select(c => c?.ToString() ?? "");

        private static object Choice(Form form, string property, string text) =>
            DropDown(form, property).First(c => c?.ToString() == text);
    }
}
