using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace IxneTra.Tests
{
    /// <summary>
    /// Runs the server stand-in of stubs/ on the port App.config names, with fresh seed data, for
    /// one test class; and signs in through the program's Login window.
    /// </summary>
    public class StandIn : IDisposable
    {
        private readonly Process process;

        public StandIn() : this("3600")
        {
        }

        public StandIn(string tokenLifetime)
        {
            Assert.NotNull(TestEnv.WorkingDirectory);
            string port = new Uri(APIConstants.NorviNixBase).Port.ToString();
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(TestEnv.Repository, "stubs", "NorvinixServer", "bin", "Debug", "net10.0", "NorvinixServer.dll") + "\" --port " + port + " --token-lifetime " + tokenLifetime)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            process.StandardOutput.ReadLine();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new WebClient().DownloadString(new Uri(APIConstants.NorviNixBase).GetLeftPart(UriPartial.Authority) + "/");
                    return;
                }
                catch (WebException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            Global.isUserLogin = false;
            process.Kill();
            process.WaitForExit();
        }

        /// <summary>
        /// Waits until the condition holds or the time is up, pumping the window messages when
        /// a window is under test.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20, bool pump = true)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                if (pump)
                    Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// Signs in through the program's OpenID Connect client and saves the tokens, without the
        /// window and the syncing it starts.
        /// </summary>
        public static void SignInWithoutWindow()
        {
            NorvinixAPI.LoadOidcClient();
            var result = NorvinixAPI.client.LoginAsync(new IdentityModel.OidcClient.LoginRequest()).Result;
            Assert.False(result.IsError, result.Error);
            Properties.Settings.Default.authkey = result.AccessToken;
            Properties.Settings.Default.refreshToken = result.RefreshToken;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Clicks Sign in on a new Login window, as a user does; stubs/xdg-open plays the browser.
        /// </summary>
        public static Login SignIn()
        {
            Common.ResetResources();
            Global.isUserLogin = false;
            Login login = new Login(false);
            login.Show();
            login.btnLogin.PerformClick();
            Assert.True(WaitFor(() => Global.isUserLogin), login.lblStatus.Text);
            return login;
        }
    }
}
