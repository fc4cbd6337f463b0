// Stand-in for the AutoUpdater.NET library (package Autoupdater.NET.Official, not served here).
// It offers only what the Settings form calls: CheckForUpdate reads the update XML
// (<item><version>..</version><url>..</url></item>) and tells whether its version is newer than
// the assembly's; Start downloads the file the XML names and starts it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public enum Mode
    {
        Normal,
        Forced,
        ForcedDownload
    }

    public static class AutoUpdater
    {
        public static bool Mandatory;
        public static bool Synchronous;
        public static Mode UpdateMode = Mode.Normal;

        public static bool CheckForUpdate(Assembly assembly, string appCast)
        {
            try
            {
                return new Version(ReadItem(appCast, "version")) > assembly.GetName().Version;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the update into the temporary folder and starts it. Without ForcedDownload
        /// nothing is fetched, since this stand-in has no dialog to ask the user.
        /// </summary>
        public static void Start(string appCast)
        {
            if (UpdateMode != Mode.ForcedDownload)
                return;
            string url = ReadItem(appCast, "url");
            string file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadFile(url, file);
            }
            // A download has no execute permission here; it is given one before the start.
            Process.Start("chmod", "+x \"" + file + "\"").WaitForExit();
            Process process = Process.Start(new ProcessStartInfo(file) { UseShellExecute = false });
            if (Synchronous)
                process.WaitForExit();
        }

        private static string ReadItem(string appCast, string name)
        {
            XmlDocument document = new XmlDocument();
            using (WebClient webClient = new WebClient())
            {
                document.LoadXml(webClient.DownloadString(appCast));
            }
            return document.SelectSingleNode("item/" + name).InnerText.Trim();
        }
    }
}
