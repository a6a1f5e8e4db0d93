using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CmnGeneral;
using log4net;
using log4net.Config;
using log4net.Repository;
using log4net.Util;

namespace PrilelixSyncClientLib
{
    public static class Logging
    {
        private static ILog log;

        /// <summary>
        /// Initializes the calling assembly's Log4Net configuration with info from the associated Log4Net configuration file
        /// (its name must match the assembly's path, with .log4net.config as the extenstion in place of .exe/.dll).
        /// </summary>
        public static void ConfigureLog4net(string appName = null)
        {
            if (string.IsNullOrEmpty(appName))
            {
                appName = "RaldaVo";
            }

            // Establish the root location of the log-file folder in the global logging context
            string commonDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string lastLogFolder = Path.Combine(commonDataFolder, appName, "LogFiles");
            GlobalContextProperties globalProperties = GlobalContext.Properties;
            globalProperties["LogFolderPath"] = lastLogFolder;

            // Initialize log4net for the current process
            Assembly callingAssembly = Assembly.GetCallingAssembly();
            string executablePath = callingAssembly.GetOriginalAssemblyPath();

            string configFilePath = Path.ChangeExtension(executablePath, ".log4net.config");
            Trace.WriteLine("Loading log4net configuration from \"" + configFilePath + "\"");

            XmlConfigurator.Configure(LogManager.GetRepository(callingAssembly), new FileInfo(configFilePath));

            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            log.Info($"log4net initialized for {callingAssembly.FullName}.");
        }
    }
}
