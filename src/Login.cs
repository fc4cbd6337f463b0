using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace IxneTra
{
    /// <summary>
    /// The sign-in window. Once signed in it hides itself and starts the program's parts: the tray
    /// icon, the folder watcher, the first sync and the timer that keeps syncing.
    /// </summary>
    public partial class Login : Form
    {
        /// <summary>
        /// One tray icon, watcher and timer for the whole process; a sign-in after a logout reuses
        /// them.
        /// </summary>
        internal static NotifyIcon notifyIcon;
        private static Watch watch;
        private static System.Windows.Forms.Timer syncTimer;
        private static int syncTicks = 0;
        private static bool isPolling = false;
        private readonly bool isStartup;

        public Login() : this(true)
        {
        }

        /// <summary>
        /// isStartup false (after a logout) always asks for a sign-in; a start tries the saved
        /// refresh token first.
        /// </summary>
        public Login(bool isStartup)
        {
            InitializeComponent();
            this.isStartup = isStartup;
        }

        private async void Login_Shown(object sender, EventArgs e)
        {
            try
            {
                if (isStartup && !string.IsNullOrEmpty(Properties.Settings.Default.refreshToken))
                {
                    lblStatus.Text = "Signing in...";
                    btnLogin.Enabled = false;
                    if (await NorvinixAPI.CheckStartupTokenValidity())
                    {
                        StartSync();
                        return;
                    }
                    lblStatus.Text = "Your session has ended. Please sign in again.";
                    btnLogin.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }

        private async void btnLogin_Click(object sender, EventArgs e)
        {
            btnLogin.Enabled = false;
            lblStatus.Text = "Continue the sign-in in your browser...";
            try
            {
                NorvinixAPI.LoadOidcClient();
                var loginResult = await NorvinixAPI.client.LoginAsync(new IdentityModel.OidcClient.LoginRequest());
                if (loginResult.IsError)
                {
                    lblStatus.Text = "Sign-in failed: " + loginResult.Error;
                }
                else
                {
                    Properties.Settings.Default.authkey = loginResult.AccessToken;
                    Properties.Settings.Default.refreshToken = loginResult.RefreshToken;
                    Properties.Settings.Default.Save();
                    StartSync();
                }
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Sign-in failed.";
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
            btnLogin.Enabled = true;
        }

        /// <summary>
        /// Runs once signed in: the offline check and the first sync go off the UI thread, then the
        /// timer polls the cloud and sends the local changes.
        /// </summary>
        private void StartSync()
        {
            Global.isUserLogin = true;
            Global.isSyncingEnabled = Properties.Settings.Default.autometicSync;
            lblStatus.Text = "Signed in.";
            this.ShowInTaskbar = false;
            this.Hide();
            try
            {
                if (notifyIcon == null)
                {
                    notifyIcon = new NotifyIcon { Icon = this.Icon, Text = "Norvinix Sync", Visible = true };
                    notifyIcon.MouseClick += notifyIcon_MouseClick;
                }
                // What was made while the client was not running goes up first, checked before the
                // watcher starts (its events move lastSyncedTime on): the first full sync removes
                // local files that the cloud does not list.
                if (NorvinixAPI.CheckOfflineChanges() == 0)
                    Global.IsOfflineCheckDone = true;
                if (watch == null)
                    watch = new Watch();
                if (syncTimer == null)
                {
                    syncTimer = new System.Windows.Forms.Timer { Interval = 5000 };
                    syncTimer.Tick += syncTimer_Tick;
                }
                syncTimer.Start();
                isPolling = true;
                // The table is made here, once, before the downloads that run side by side.
                new DataAccess.DataBase();
                new Thread(() =>
                {
                    try
                    {
                        for (int i = 0; i < 600 && !Global.IsOfflineCheckDone && Global.isUserLogin; i++)
                            Thread.Sleep(500);
                        if (Global.isUserLogin)
                            NorvinixAPI.GetFolderId().Wait();
                    }
                    catch (Exception ex)
                    {
                        VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                    }
                    isPolling = false;
                }) { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }

        /// <summary>
        /// Each tick sends the queued local changes and reads the cloud's changes; every 60th tick
        /// also removes what the cloud no longer has. Nothing runs while paused or logged out.
        /// </summary>
        private static void syncTimer_Tick(object sender, EventArgs e)
        {
            if (isPolling || !Global.isUserLogin || !Global.isSyncingEnabled)
                return;
            isPolling = true;
            bool isRemoveTick = ++syncTicks % 60 == 0;
            new Thread(() =>
            {
                try
                {
                    SyncHelper.ProcessChanges();
                    NorvinixAPI.GetFolderId().Wait();
                    if (isRemoveTick)
                        new SyncHelper().IdleSync(SyncHelper.ActionToPerform.Remove);
                }
                catch (Exception ex)
                {
                    VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                }
                isPolling = false;
            }) { IsBackground = true }.Start();
        }

        private static void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (!Global.isUserLogin)
                    return;
                Form settings = Application.OpenForms["Settings"];
                if (settings == null)
                    settings = new Settings();
                settings.Show();
                settings.Activate();
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }
    }
}
