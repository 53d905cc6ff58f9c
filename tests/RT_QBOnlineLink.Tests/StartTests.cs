/*
 * Starts the program through TestSystem.Start, which shows MainFormQBO, and checks the result. The
 * first test reads GlobalPM and GlobalQB after start-up to confirm the sign-in and the loaded
 * credential. The second ticks the sync check box and pumps messages until the form's log box
 * reports one complete cycle.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RT_QBOnlineLink.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormSignsInAndLoadsTheQboConfiguration()
        {
            using (var form = TestSystem.Start())
            {
                Assert.True(GlobalPM.Instance.IsLoggedIn);
                Assert.Equal("Test Store", GlobalPM.Instance.CompanyName);
                Assert.Equal("rtadmin", GlobalPM.Instance.Username);
                Assert.Equal("WS1", GlobalPM.Instance.WorkstationName);
                // Both the credential and its view model must carry the realm of the company Start
                // created.
                Assert.Equal(TestSystem.Company.RealmId, GlobalQB.Instance.QBCredential.RealmId);
                Assert.Equal(TestSystem.Company.RealmId, GlobalQB.Instance.QBCredentialVM.RealmId);
                Assert.Contains(form.Controls.Find("lblCompany", true), c => c.Text.Contains("Test Store"));
            }
        }

        [Fact]
        public void RunQbSyncRunsTheCycleAndShowsItsMessages()
        {
            using (var form = TestSystem.Start())
            {
                var log = form.Controls.Find("txtLog", true).Single();
                ((CheckBox)form.Controls.Find("chkRunQbSync", true).Single()).Checked = true;

                var watch = Stopwatch.StartNew();
                // The cycle writes into txtLog while messages are pumped, for up to 60 seconds.
                // Unchecking afterwards stops further cycles.
                while (!log.Text.Contains("QB Sync cycle complete.") && watch.Elapsed < TimeSpan.FromSeconds(60))
                    Application.DoEvents();
                ((CheckBox)form.Controls.Find("chkRunQbSync", true).Single()).Checked = false;

                Assert.Contains("Refreshing QuickBooks access token...", log.Text);
                Assert.Contains("Payments...", log.Text);
                Assert.Contains("QB Sync cycle complete.", log.Text);
                // The refresh in the cycle replaced the seeded access-realm token and saved the
                // new one in qbcredential.
                Assert.Equal(TestSystem.Company.AccessToken, TestSystem.Scalar("SELECT accesstoken FROM qbcredential"));
                Assert.NotEqual("access-" + TestSystem.Company.RealmId, TestSystem.Company.AccessToken);
            }
        }
    }
}
