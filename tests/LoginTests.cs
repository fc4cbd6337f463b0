using System.Threading;
using Xunit;

namespace IxneTra.Tests
{
    public class LoginTests
    {
        [Fact]
        public void SignInFromTheWindowSavesTheTokensAndHidesIt()
        {
            // Disposing StandIn at the end of the block ends it before the next test.
            using (new StandIn())
            {
                Login login = StandIn.SignIn();

                Assert.False(string.IsNullOrEmpty(Properties.Settings.Default.authkey));
                Assert.False(string.IsNullOrEmpty(Properties.Settings.Default.refreshToken));
                Assert.False(login.Visible);
            }
        }

        [Fact]
        public void StartWithSavedRefreshTokenSignsInSilentlyAndARefusedOneAsksAgain()
        {
            using (new StandIn())
            {
                StandIn.SignInWithoutWindow();
                string refreshToken = Properties.Settings.Default.refreshToken;
                // Resetting the flag makes the wait below see only the silent sign-in.
                Global.isUserLogin = false;

                Login silent = new Login();
                silent.Show();
                Assert.True(StandIn.WaitFor(() => Global.isUserLogin));
                Assert.False(silent.Visible);
                // Using the refresh token replaces it with a new one.
                Assert.NotEqual(refreshToken, Properties.Settings.Default.refreshToken);

                Global.isUserLogin = false;
                // The old token was already used, so it is refused. The window stays shown with a
                // message about the session, and the user is not signed in.
                Properties.Settings.Default.refreshToken = refreshToken;
                Login refused = new Login();
                refused.Show();
                Assert.True(StandIn.WaitFor(() => refused.lblStatus.Text.Contains("session")));
                Assert.True(refused.Visible);
                Assert.False(Global.isUserLogin);
                refused.Close();
            }
        }

        [Fact]
        public void ExpiredAccessTokenIsRefreshedAndTheCallRetried()
        {
            using (new StandIn("2"))
            {
                StandIn.SignInWithoutWindow();
                string accessToken = Properties.Settings.Default.authkey;
                // The wait lets the access token from sign-in expire, so the call below has to
                // refresh it and retry.
                Thread.Sleep(2500);

                NorvinixAPI.GetAuditData(1, "Acme", false).Wait();

                Assert.NotEqual(accessToken, Properties.Settings.Default.authkey);
                // Later calls go through with the refreshed token.
                Assert.NotNull(APIHelper.GetAccountList());
            }
        }
    }
}
