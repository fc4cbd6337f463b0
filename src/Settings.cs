/*
 * Runs a borderless, topmost popup that sits in the bottom-right corner of the primary screen and
 * lists the files under the working directory's synced folder, newest first. A startup placeholder
 * row creates the grid's columns and FormatRecentFilesGrid lays them out once; after that the
 * recent-files timer rebinds the grid from disk, first after 500 ms and then every 15 s. A
 * settings icon opens a menu that pauses or resumes syncing, exits, or logs out. The menu item's
 * text doubles as the sync state and is kept in step with the saved autometicSync setting and
 * Global.isSyncingEnabled. A second timer polls the auto-updater to reveal the update link, and
 * the form hides or closes itself when the user clicks away, switches session or moves focus
 * elsewhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace IxneTra
{
    public partial class Settings : Form
    
    {
        /// <summary>
        /// Window message codes compared in WndProc. A child control reports its own left-button
        /// press to this form as WM_PARENTNOTIFY, with the original message code in WParam.
        /// </summary>
        const int WM_PARENTNOTIFY = 0x210;
        const int WM_LBUTTONDOWN = 0x201;
        /// <summary>
        /// Polls the auto-updater for as long as the form is open. CollectForm stops it before the
        /// form closes.
        /// </summary>
        System.Timers.Timer timerForAutoUpdate = new System.Timers.Timer();

        public Settings()
        {
            InitializeComponent();
            this.BringToFront();//forcefully bring this window on top - mandatory
            // The handler is static and finds the form by name, so it works from whichever
            // Settings instance is open.
            Microsoft.Win32.SystemEvents.SessionSwitch += new Microsoft.Win32.SessionSwitchEventHandler(SystemEvents_SessionSwitch);


            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            pbSettings.MouseClick += pbSettings_MouseClick;
            pbSettings.Cursor = Cursors.Hand;
            pbGlobel.Cursor = Cursors.Hand;
            panalRecentFile.Show();
            btnRecentFile.BackColor = Color.White;
            btnRecentFile.ForeColor = Color.Black;

            // AutoUpdaterTimerCheck is read as whole seconds, so 300 gives 300000 ms. The key must
            // hold a positive number, because Convert.ToInt32 turns a missing key into 0 and a
            // timer rejects an interval of 0.
            timerForAutoUpdate.Interval = Convert.ToInt32(ConfigurationManager.AppSettings["AutoUpdaterTimerCheck"]) * 1000;
            // The ticks run on the window's thread, since they read and set the update link.
            timerForAutoUpdate.SynchronizingObject = this;
            timerForAutoUpdate.Elapsed += new ElapsedEventHandler(this.checkForUpdate_elapsed);
            timerForAutoUpdate.Start();
            // Shows the entry assembly's four-part version number, which replaces the designer's
            // placeholder text.
            labelVersion.Text = string.Format("{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);

            // The first update check runs here, synchronously, so the link can appear before the
            // timer's first tick. The AutoUpdaterLink key must exist, because ToString is called
            // on its value.
            updateLnk.Visible = AutoUpdaterDotNET.AutoUpdater.CheckForUpdate(System.Reflection.Assembly.GetEntryAssembly(), ConfigurationManager.AppSettings["AutoUpdaterLink"].ToString());
            // This is the only call here that passes the empty flag, so it is the one that runs
            // FormatRecentFilesGrid.
            BindDummyRecentFiles();
        }
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN || (m.Msg == WM_PARENTNOTIFY && (int)m.WParam == WM_LBUTTONDOWN))
            {
                // The press is converted to client coordinates. Only a press outside the client
                // rectangle hides the form, so clicks on its own controls leave it open.
                if (!this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))
                {
                    this.Hide();
                }
            }
            // The message is always passed on, so the click that hides the form is still handled
            // normally.
            base.WndProc(ref m);
        }
        /// <summary>
        /// Runs on the UI thread through SynchronizingObject. Once the link is visible, later ticks
        /// skip the check, so one positive result is enough.
        /// </summary>
        private void checkForUpdate_elapsed(Object sender, ElapsedEventArgs e)
        {
            if (updateLnk.Visible == false)
            {
                updateLnk.Visible = AutoUpdaterDotNET.AutoUpdater.CheckForUpdate(System.Reflection.Assembly.GetEntryAssembly(), ConfigurationManager.AppSettings["AutoUpdaterLink"].ToString());
            }
        }
        /// <summary>
        /// Wired to Click in the designer. It makes the update mandatory, synchronous and a forced
        /// download before starting the updater against the same configured link.
        /// </summary>
        private void updateLnk_LinkClicked(object sender, EventArgs e)
        {
            AutoUpdaterDotNET.AutoUpdater.Mandatory = true;
            AutoUpdaterDotNET.AutoUpdater.Synchronous = true;
            AutoUpdaterDotNET.AutoUpdater.UpdateMode = AutoUpdaterDotNET.Mode.ForcedDownload;
            AutoUpdaterDotNET.AutoUpdater.Start(ConfigurationManager.AppSettings["AutoUpdaterLink"].ToString());
        }
        private void Settings_Load(object sender, EventArgs e)
        {
            this.StartPosition = FormStartPosition.Manual;
            // Pins the form to the bottom-right of the working area. For example, a 1920x1040 area
            // and a 384x360 form give x = 1536 and y = 680.
            int x = Screen.PrimaryScreen.WorkingArea.Width - this.Width;
            int y = Screen.PrimaryScreen.WorkingArea.Height - this.Height;
            this.Bounds = new Rectangle(x, y, this.Width, this.Height);

            this.TopMost = true;
            // These strings and images must match the ones pushSyncingToolStripMenuItem_Click
            // compares and sets, because that handler uses the menu text to choose which way to
            // toggle.
            if (Properties.Settings.Default.autometicSync == true)
            {
                pushSyncingToolStripMenuItem.Text = "Pause syncing";
                pushSyncingToolStripMenuItem.Image = IxneTra.Properties.Resources.pausesync;
                pctSyncing.Image = IxneTra.Properties.Resources.sync;
                lblSyncing.Text = "Syncing...";

                Global.isSyncingEnabled = true;
            }
            else if (Properties.Settings.Default.autometicSync == false)
            {
                pushSyncingToolStripMenuItem.Text = "Resume syncing";
                pushSyncingToolStripMenuItem.Image = IxneTra.Properties.Resources.playsync;
                pctSyncing.Image = IxneTra.Properties.Resources.pausesync;
                lblSyncing.Text = "Syncing paused";

                Global.isSyncingEnabled = false;
            }
        }

        #region Panels with buttons

        private void pbSettings_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Places the menu just below the icon, with its right edge lined up with the
                // icon's right edge. A 17-pixel icon and a 150-pixel menu give the point (-133,
                // 17).
                contextMenu.Show(pbSettings, new Point(pbSettings.Width - contextMenu.Width, pbSettings.Height));

            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }
        /// <summary>
        /// A new ToolTip is created and attached on every hover.
        /// </summary>
        private void pbSettings_MouseHover(object sender, EventArgs e)
        {
            var tp = new System.Windows.Forms.ToolTip();
            tp.SetToolTip(pbSettings, "Settings");
        }
        private void pbGlobel_MouseHover(object sender, EventArgs e)
        {
            var tp = new System.Windows.Forms.ToolTip();
            tp.SetToolTip(pbGlobel, "Go to Website");
        }
        private void pbGlobel_Click(object sender, EventArgs e)
        {
            try
            {
                // The icon is resized while the link opens. The finally block sets it to 32x32
                // whatever happens, including when NorvinixLink is missing or the shell start
                // throws.
                pbGlobel.Size = new Size(29, 29);
                Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings["NorvinixLink"].ToString()));
                // Blocks the UI thread for 350 ms before the size is set again.
                System.Threading.Thread.Sleep(350);

            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
            finally
            {
                pbGlobel.Size = new Size(32, 32);
            }
        }

        private void pctExplorer_Click(object sender, EventArgs e)
        {
            try
            {
                pctExplorer.Size = new Size(28, 25);
                // Opens the synced folder itself through the shell, using the same path that
                // BindRecentFiles scans.
                Process.Start(new ProcessStartInfo(Path.Combine(Common.GetWorkingDirectory(),"Norvinix")));
                System.Threading.Thread.Sleep(350);
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
            finally
            {
                pctExplorer.Size = new Size(32, 29);
            }
        }

        #endregion

        #region Values taken from button
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Environment.Exit ends the process even if foreground threads are still running after
            // the forms close. The tray icon goes first: left to its finalizer, Mono's exit can hang.
            Login.notifyIcon?.Dispose();
            System.Windows.Forms.Application.Exit();
            Environment.Exit(0);
        }
        private void pushSyncingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The current menu text is the state. Text that is neither string falls through and
            // changes nothing.
            if (pushSyncingToolStripMenuItem.Text == "Pause syncing")
            {

                // The choice is saved before the UI changes, so Settings_Load restores it the next
                // time the form is built.
                IxneTra.Properties.Settings.Default.autometicSync = false;
                IxneTra.Properties.Settings.Default.Save();

                pushSyncingToolStripMenuItem.Image = IxneTra.Properties.Resources.playsync;
                pushSyncingToolStripMenuItem.Text = "Resume syncing";
                pctSyncing.Image = IxneTra.Properties.Resources.pausesync;
                lblSyncing.Text = "Syncing paused";

                Global.isSyncingEnabled = false;

            }
            else if (pushSyncingToolStripMenuItem.Text == "Resume syncing")
            {

                IxneTra.Properties.Settings.Default.autometicSync = true;
                IxneTra.Properties.Settings.Default.Save();

                pushSyncingToolStripMenuItem.Image = IxneTra.Properties.Resources.pausesync;
                pushSyncingToolStripMenuItem.Text = "Pause syncing";

                // Resuming starts an upload pass at once. It runs on its own thread so the menu
                // click returns immediately.
                SyncHelper syncHelper = new SyncHelper();
                Thread threadIdleSyncStart = new Thread(() =>
                {
                    syncHelper.IdleSync(SyncHelper.ActionToPerform.Upload);
                })
                {
                    // A background thread does not keep the process alive once the forms close.
                    IsBackground = true
                };

                threadIdleSyncStart.Start();

                pctSyncing.Image = IxneTra.Properties.Resources.sync;
                lblSyncing.Text = "Syncing...";
                Global.isSyncingEnabled = true;
            }
        }
        #endregion

        #region LogOut

        private void LogoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing and saving both tokens means the next start has no stored session to
                // reuse.
                Properties.Settings.Default.authkey = null;
                Properties.Settings.Default.refreshToken = null;
                Properties.Settings.Default.Save();

                Global.isUserLogin = false;
                // This form is hidden rather than closed, and a new Login window takes over.
                this.Hide();

                Login login = new Login(false);
                login.Show();
            }
            catch (Exception ex)
            {
                // Any failure goes back to the caller instead of being logged like the other
                // handlers.
                throw ex;
            }
        }
        #endregion

        #region grid

        private void grdRecentFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var dataGrid = sender as DataGridView;
                // Column 0 is the icon column inserted by FormatRecentFilesGrid, so index 1 is the
                // bound Name column.
                if (dataGrid.Columns[e.ColumnIndex].Index == 1)
                {
                    // Path is a hidden bound column. Its formatted value is the full file path,
                    // and an empty path does nothing.
                    string path = this.grdRecentFiles.Rows[e.RowIndex].Cells["Path"].FormattedValue.ToString();
                    if (path != null && path.Length > 0)
                    {
                        Common.OpenFileinExplorer(path);
                    }
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }

        private void grdRecentFiles_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {

            if (this.grdRecentFiles.Columns[e.ColumnIndex].Name == "Name" && e.Value != null)
            {
                // Only the displayed value changes. The bound Name keeps its case, and the
                // lowercased name is what picks the icon resource, so "Report.PDF" shows as "
                // report.pdf".
                string str = (string)e.Value;
                str = str.ToLower();
                e.Value = "   " + str;


                var cell = this.grdRecentFiles.Rows[e.RowIndex].Cells[0] as DataGridViewImageCell;
                var obj = Properties.Resources.ResourceManager.GetObject(Common.GetExtension(str), Properties.Resources.Culture);
                // With no resource for the extension, the default icon set in FormatRecentFilesGrid
                // stays. The icon is set once per row (Zoom marks it): each new value repaints the
                // row, which formats it again.
                if (obj != null && cell.ImageLayout != DataGridViewImageCellLayout.Zoom)
                {
                    cell.Value = (System.Drawing.Image)obj;
                    cell.ImageLayout = DataGridViewImageCellLayout.Zoom;
                }

            }
            // The date text is drawn smaller and grey. A new 8.25-point regular Font is built on
            // each formatting call.
            if (this.grdRecentFiles.Columns[e.ColumnIndex].Name == "Updated")
            {
                var currentFont = e.CellStyle.Font;
                var newFont = new Font(currentFont.FontFamily, 8.25F, FontStyle.Regular);
                e.CellStyle.Font = newFont;
                e.CellStyle.ForeColor = Color.DarkGray;
            }
        }
        #endregion

        #region Button on datagrid
        private void btnRecentFile_Click(object sender, EventArgs e)
        {
            try
            {
                btnRecentFile.Text = "Refreshing...";
                btnRecentFile.Enabled = false;
                // The "refresh" flag rebinds the data without running FormatRecentFilesGrid a
                // second time.
                this.BindRecentFiles("refresh");
                // Keeps the "Refreshing..." text up for 700 ms. Exceptions are dropped, and the
                // finally block always restores the button.
                System.Threading.Thread.Sleep(700);
            }
            catch (Exception)
            {
            }
            finally
            {
                btnRecentFile.Text = "Recent Files";
                btnRecentFile.Enabled = true;
            }
        }
        /// <summary>
        /// Hides the recent-files panel and moves focus back to the button.
        /// </summary>
        private void btnNotification_Click(object sender, EventArgs e)
        {
            panalRecentFile.Hide();
            btnRecentFile.Enabled = true;
            btnRecentFile.Focus();
        }
        private void pctExplorer_MouseHover(object sender, EventArgs e)
        {
            var tp = new System.Windows.Forms.ToolTip();
            tp.SetToolTip(pctExplorer, "Go to Explorer");
        }

        #endregion

        #region Timer for recent files

        /// <summary>
        /// Row shape for the placeholder bind. Its property names become grid column names, which
        /// FormatRecentFilesGrid and the formatting handler look up by string.
        /// </summary>
        public class ListFile
        {
            public string Name { get; set; }
            public string Path { get; set; }
            public string Updated { get; set; }
            public DateTime UpdatedDate { get; set; }
        }
        /// <summary>
        /// Each tick rescans the whole folder from disk and rebinds the grid.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            
            // The designer's 500 ms interval marks the first tick. After it the interval becomes
            // 15 s, and the empty-list label changes from "Loading..." to "No files found !".
            if (tmrRecentFiles.Interval == 500)
            {
                tmrRecentFiles.Interval = 15000;
                lblFiles.Text = "No files found !";
            }

            BindRecentFiles("refresh");
            // Runs after the rebind. While the offline check is not done, each tick replaces the
            // sync status text.
            if(!Global.IsOfflineCheckDone)
            {
                lblSyncing.Text = "Checking offline changes...";
            }
        }
        #endregion

        #region Close form
        /// <summary>
        /// Bound to both Deactivate and Leave. Losing focus closes the form through CollectForm,
        /// whereas an outside click and a session switch only hide it.
        /// </summary>
        private void Settings_Deactivate(object sender, EventArgs e)
        {
            CollectForm();
        }
        private static void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLock)
            {
                // Looks the form up by the Name set in the designer. Lock and unlock both hide it.
                Form f = Application.OpenForms["Settings"];
                if (f != null)
                {
                    f.Hide();
                }
            }
            else if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionUnlock)
            {
                Form f = Application.OpenForms["Settings"];
                if (f != null)
                {
                    f.Hide();
                }
            }
        }
        #endregion
        /// <summary>
        /// Hover highlight for a row. Leaving sets it back to white, which matches the row colours
        /// set in FormatRecentFilesGrid.
        /// </summary>
        private void grdRecentFiles_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            grdRecentFiles.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGray;
        }

        private void grdRecentFiles_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            grdRecentFiles.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.White;
        }

        /// <summary>
        /// Binds one blank ListFile row so the columns exist before any real data. The list always
        /// has that one row, so the first branch is the one that runs.
        /// </summary>
        private void BindDummyRecentFiles(string isRefresh = "")
        {
            try
            {
                var root = Path.Combine(Common.GetWorkingDirectory(), "Norvinix");

                // A single blank row creates the Name, Path, Updated and UpdatedDate columns at
                // startup so FormatRecentFilesGrid can hide and size them. Its property names must
                // stay equal to the anonymous type in BindRecentFiles.
                List<ListFile> list = new List<ListFile>() { new ListFile() { Name = "", Path = "", Updated = "", UpdatedDate = DateTime.Now } };
               
                if (list != null && list.Count > 0)
                {
                    grdRecentFiles.DataSource = list.ToList();
                    if (isRefresh == "")
                    {
                        FormatRecentFilesGrid();
                    }
                    // Shows the "Loading..." label over the grid until the first tick finds files.
                    lblFiles.Show();
                }
                else
                {
                    lblFiles.Show();
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }

        }
        private void BindRecentFiles(string isRefresh = "")
        {
            try
            {
                var root = Path.Combine(Common.GetWorkingDirectory(), "Norvinix");

                // Walks every subfolder. A path containing either excluded .ini name is skipped,
                // and a missing root folder throws, which is logged below and leaves the grid
                // unchanged.
                List<string> files = Directory.GetFiles(root, "*", SearchOption.AllDirectories).Where(name => !name.Contains("$norvinixInfo.ini") && !name.Contains("desktop.ini")).ToList();
                
                // The query only runs at ToList. Ordering converts each UpdatedDate to DateTime
                // and puts the newest first, so a row updated at 10:05 sorts above one updated at
                // 09:40.
                var query = files.Select(item => new { Name = Common.GetLastFolder(item), Path = item, Updated = Common.GetFileDate(item, true), UpdatedDate = Common.GetFileDate(item, false) }).OrderByDescending(x => Convert.ToDateTime(x.UpdatedDate));
                if (files != null && files.Count > 0)
                {
                    grdRecentFiles.DataSource = query.ToList();
                    // Only the initial dummy bind passes an empty string. Refreshes skip grid
                    // setup, because FormatRecentFilesGrid inserts another icon column every time it
                    // runs.
                    if (isRefresh == "")
                    {
                        FormatRecentFilesGrid();
                    }
                    lblFiles.Hide();
                }
                else
                {
                    // On an empty folder the rows of files gone since are dropped and the label is
                    // shown.
                    grdRecentFiles.DataSource = query.ToList();
                    lblFiles.Show();
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }

        }

        /// <summary>
        /// Meant to run once: it inserts an unbound icon column and fixes widths by position, so
        /// the bound columns must stay in the order Name, Path, Updated, UpdatedDate.
        /// </summary>
        private void FormatRecentFilesGrid()
        {
            var objFileIcon = new DataGridViewImageColumn();
            System.Drawing.Image file = IxneTra.Properties.Resources.file2;
            objFileIcon.Image = file;
            // After this insert the order is icon 0, Name 1, Path 2, Updated 3, UpdatedDate 4,
            // which the width assignments below rely on.
            grdRecentFiles.Columns.Insert(0, objFileIcon);
            grdRecentFiles.Columns["Path"].Visible = false;
            grdRecentFiles.Columns["UpdatedDate"].Visible = false;
            grdRecentFiles.ColumnHeadersVisible = false;

            grdRecentFiles.BackgroundColor = Color.White;
            grdRecentFiles.RowHeadersVisible = false;
            grdRecentFiles.RowsDefaultCellStyle.BackColor = System.Drawing.ColorTranslator.FromHtml("#FFFFFF");
            grdRecentFiles.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.ColorTranslator.FromHtml("#FFFFFF");
            grdRecentFiles.ReadOnly = true;
            grdRecentFiles.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // The 5-pixel width at index 2 falls on the hidden Path column.
            grdRecentFiles.Columns[0].Width = 35;
            grdRecentFiles.Columns[1].Width = 240;
            grdRecentFiles.Columns[2].Width = 5;

            // Template settings apply only to rows made after this point, so they affect rows
            // created by later rebinds, not the placeholder row that already exists.
            grdRecentFiles.RowTemplate.Height = 45;
            var padding = new Padding(9, 5, 0, 5);
            grdRecentFiles.RowTemplate.DefaultCellStyle.Padding = padding;
            grdRecentFiles.RowTemplate.DefaultCellStyle.SelectionBackColor = Color.SlateGray;
            grdRecentFiles.RowTemplate.DefaultCellStyle.SelectionForeColor = Color.Black;
        }



        /// <summary>
        /// Public, so other code can dismiss the popup the same way losing focus does.
        /// </summary>
        public void CollectForm()
        {
            try
            {
                // Stopping first means no update tick is sent to a window that has been closed.
                // The recent-files timer belongs to components and is disposed with the form.
                timerForAutoUpdate.Stop();
                this.Close();
                // Forces a full garbage collection right after the form closes.
                GC.Collect();
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }

        }
    }
}
