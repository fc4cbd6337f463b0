using log4net;
using System;
using System.Configuration;

namespace IxneTra
{

    public static class VeldefenSyncingLog
    {
        private static log4net.ILog loggerError = log4net.LogManager.GetLogger("ErrorLog");
        private static log4net.ILog loggerInfo = log4net.LogManager.GetLogger("InfoLog");
        private static log4net.ILog loggerTaskDelete = log4net.LogManager.GetLogger("InfoDeleteTaskLog");
        private static log4net.ILog loggerJSON = log4net.LogManager.GetLogger("JSONLog");

        /// <summary>
        /// log4net is configured from the program's config file on first use, once the working
        /// folder that its file names start with is known.
        /// </summary>
        static VeldefenSyncingLog()
        {
            log4net.GlobalContext.Properties["logPath"] = Common.GetWorkingDirectory();
            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// Each entry is wrapped between two separator lines so that entries spanning several lines
        /// can be told apart in the file.
        /// </summary>
        private static readonly string sLineAppender = "====================================================================================";
        public static void ErrorLog(string error)
        {
            // The working folder is set again before every write, so log4net appenders that read
            // the logPath property follow the current folder.
            log4net.GlobalContext.Properties["logPath"] = Common.GetWorkingDirectory();
            loggerError.Error(sLineAppender + Environment.NewLine + error + Environment.NewLine + sLineAppender);
        }

        public static void InfoLog(string info)
        {
            log4net.GlobalContext.Properties["logPath"] = Common.GetWorkingDirectory();
            loggerInfo.Info(sLineAppender + Environment.NewLine + info + Environment.NewLine + sLineAppender);
        }

        public static void DeleteTaskLog(string info)
        {
            log4net.GlobalContext.Properties["logPath"] = Common.GetWorkingDirectory();
            loggerTaskDelete.Info(sLineAppender + Environment.NewLine + info + Environment.NewLine + sLineAppender);
        }
        public static void JSONLog(string json)
        {
            // JSON is written only when the LogJSON setting is exactly "Y". The comparison is
            // case-sensitive, and a missing setting writes nothing.
            if ("Y".Equals(ConfigurationManager.AppSettings["LogJSON"]))
            {
                log4net.GlobalContext.Properties["logPath"] = Common.GetWorkingDirectory();
                loggerJSON.Info(sLineAppender + Environment.NewLine + json + Environment.NewLine + sLineAppender);
            }
        }
    }
}
