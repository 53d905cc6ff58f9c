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
                Assert.Equal(TestSystem.Company.RealmId, GlobalQB.Instance.QBCredential.RealmId);
                Assert.Equal(TestSystem.Company.RealmId, GlobalQB.Instance.QBCredentialVM.RealmId);
                Assert.Contains(form.Controls.Find("lblCompany", true), c => c.Text.Contains("Test Store"));
            }
        }
    }
}
