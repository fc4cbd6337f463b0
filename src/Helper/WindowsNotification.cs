/*
 * Shows Windows balloon notifications from a tray icon that uses the running executable's own
 * icon. The icon becomes visible only while a balloon is shown and hides itself when the balloon
 * closes. The display time comes from the NotificationTimer app setting, in seconds.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Windows.Forms;

namespace IxneTra.Helper
{
    internal class WindowsNotification
    {
        private readonly NotifyIcon _notifyIcon;
        /// <summary>
        /// Milliseconds. This 3000 stays only if reading the setting throws.
        /// </summary>
        private readonly int _timer = 3000;

        public WindowsNotification()
        {
            _notifyIcon = new NotifyIcon();
            _notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            // Hides the tray icon again once the balloon closes, so a visible icon is left only
            // while a notification is up.
            _notifyIcon.BalloonTipClosed += (s, e) => { _notifyIcon.Visible = false; };
            try
            {
                // "5" gives 5000 ms. A missing key yields null, which Convert.ToInt32 turns into 0
                // without throwing, so 0 is used. Only a non-numeric or overflowing value throws
                // and keeps 3000.
                _timer = Convert.ToInt32(ConfigurationManager.AppSettings["NotificationTimer"]) * 1000;
            }
            catch (Exception)
            {
            }
        }

        public void ShowNotification(string title, string message, ToolTipIcon icon)
        {
            _notifyIcon.Visible = true;
            _notifyIcon.ShowBalloonTip(_timer, title, message, icon);
        }
    }
}
