/*
 * Finds the executable and install folders, reads the application name from a constant in an
 * assembly found beside or one folder above the executable, and then configures log4net so that
 * logs go under common application data. Next it joins the process arguments into one JSON object,
 * logs it with SavePassword masked, and picks a master connection: from the local database named
 * in the options, from a connection string in the options, or from a dialog. The connection, the
 * full JSON object and the pipe name go to ClientLoader.StartClientAsync. Any failure is logged
 * and, unless silent, shown, and the application always shuts down at the end. ConfigureLog4net
 * must run after ApplicationName and ExecuteFolder are set, because it builds its paths from both.
 */
using CmnDatabaseExt;
using CmnGeneral;
using log4net;
using log4net.Config;
using log4net.Repository;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using log4net.Core;
using PrilelixSyncClientLib;

namespace PrilelixEnhSyncLoader
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set only by ConfigureLog4net and null until that has run, so the startup catch and
        /// Application_Exit log only once it is set.
        /// </summary>
        private static ILog log = null;
        public static string ExecuteFolder { get; private set; }
        public static string InstallFolder { get; private set; }
        public static string ApplicationName { get; protected set; }
        private const string ConstDefDllName = "ConstDef.dll";

        /// <summary>
        /// async void because it is an event handler; the awaits keep the UI thread dispatching
        /// while the client runs, and the final Shutdown waits until that work ends or fails.
        /// </summary>
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            SyncConnectionSpec.Initialize();

            // Joining with spaces rebuilds one JSON string when the shell splits the object across
            // several arguments.
            string args = string.Join(" ", e.Args);
            SyncConnectionSpec masterConn = null;
            // Starts true, so a failure before the options are parsed shows no message box.
            bool isSilent = true;

            using (Process process = Process.GetCurrentProcess())
            {
                ExecuteFolder = Path.GetDirectoryName(process.MainModule.FileName);
            }

            try
            {
                string folder = ExecuteFolder;
                string path = Path.Combine(folder, ConstDefDllName);

                // Falls back one folder up: with the executable in C:\App\bin and the assembly in
                // C:\App, C:\App becomes InstallFolder.
                if (!File.Exists(path))
                {
                    folder = Path.GetDirectoryName(folder);
                    path = Path.Combine(folder, ConstDefDllName);
                }

                if (File.Exists(path))
                {
                    Type type = Assembly.LoadFrom(path).GetType("ConstDef.Str");
                    FieldInfo appNameField = type.GetField("APPNAME_STR");

                    InstallFolder = folder;
                    // GetRawConstantValue reads the const from metadata, so no instance is created
                    // and no static initializer runs.
                    ApplicationName = (string)appNameField.GetRawConstantValue();
                }
                else
                {
                    InstallFolder = ExecuteFolder;
                    ApplicationName = "RaldaVo.SyncHost";
                }

                ConfigureLog4net();

                JObject jsonArgs = string.IsNullOrEmpty(args) ? null : JObject.Parse(args);
                CmdLineArgs cmdLineArgs = jsonArgs?.ToObject<CmdLineArgs>();

                // False when no arguments were given, which allows the dialogs below.
                isSilent = cmdLineArgs != null && cmdLineArgs.Silent;

                if (jsonArgs != null)
                {
                    // The password is replaced only for the log line and restored straight after,
                    // so StartClientAsync still gets the real value inside jsonArgs.
                    if (jsonArgs.ContainsKey("SavePassword") && cmdLineArgs.SavePassword != null)
                    {
                        jsonArgs["SavePassword"] = JToken.FromObject("****");
                    }

                    log.InfoFormat("Command-line arguments: \"{0}\"", jsonArgs.ToString());

                    if (jsonArgs.ContainsKey("SavePassword") && cmdLineArgs.SavePassword != null)
                    {
                        jsonArgs["SavePassword"] = JToken.FromObject(cmdLineArgs.SavePassword);
                    }
                }

                if (!string.IsNullOrEmpty(cmdLineArgs?.LocalDatabase))
                {
                    // Read the master connection from the local database.

                    try
                    {
                        masterConn = await ClientLoader.ReadMasterConnectionAsync((SqlConnectionString)cmdLineArgs.LocalDatabase);

                        log.InfoFormat("Local database uses master connection \"{0}\"", (object)masterConn ?? "<null>");
                    }
                    catch (Exception ex)
                    {
                        DebugHelp.StdException(log, ex, "Error getting master connection from \"{0}\"", cmdLineArgs.LocalDatabase);
                        masterConn = null;
                    }

                    // A null result and an exception both end here with exit code -1; once a local
                    // database is named, neither the connection string in the options nor the
                    // dialog is tried.
                    if (masterConn == null)
                    {
                        if (!isSilent)
                        {
                            MessageBox.Show(
                                "Unable to get master connection from database!\n\n" +
                                "If this is a master database, it may not have been configured for direct login.",
                                "RaldaVo",
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                        }

                        Shutdown(-1);
                        return;
                    }
                }
                else
                {
                    // No local database specified, try to get the master connection from the command line
                    if (!string.IsNullOrEmpty(cmdLineArgs?.MasterConnection))
                    {
                        masterConn = SyncConnectionSpec.Parse(cmdLineArgs.MasterConnection);
                    }
                    else
                    {
                        // A silent run, or one that supplies a password to save, must name a
                        // connection because no dialog can be shown.
                        if (isSilent || cmdLineArgs?.SavePassword != null)
                        {
                            throw new Exception("No local database or master connection was specified!");
                        }
                        else
                        {
                            SelectMasterWPF selectMasterWPF = new SelectMasterWPF();
                            bool? dr = selectMasterWPF.ShowDialog();
                            if (dr != null && (bool)dr)
                            {
                                masterConn = selectMasterWPF.MasterConnection;
                            }

                            // Cancelling or closing the dialog leaves masterConn null, and the
                            // application exits with code 0 as a normal end.
                            if (masterConn == null)
                            {
                                Shutdown(0);
                                return;
                            }

                            log.InfoFormat("User selected master connection \"{0}\"", (object)masterConn ?? "<null>");
                        }
                    }
                }

                await ClientLoader.StartClientAsync(masterConn, jsonArgs, cmdLineArgs?.PipeName);
            }
            catch (Exception ex)
            {
                log?.InfoFormat("Error during startup: {0}", ex);

                if (!isSilent)
                {
                    MessageBox.Show(ex.Message, "PrilelixEnhSyncLoader", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // Reached after the client returns or after a caught failure; the early exits above
            // call Shutdown with their own codes.
            Shutdown();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            log?.InfoFormat("Exiting {0}", typeof(App).Assembly.FullName);
        }

        private static void ConfigureLog4net()
        {
            //
            // Define the folder that will contain the log files
            //

            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                ApplicationName,
                "LogFiles");

            // Set before Configure so that the config file can refer to LogFolderPath, for example
            // CommonApplicationData\ApplicationName\LogFiles.
            log4net.GlobalContext.Properties["LogFolderPath"] = folder;

            //
            // Configure log4net
            //

            string path = Path.Combine(ExecuteFolder,
                "PrilelixEnhSyncLoader.log4net.config");

            ILoggerRepository logRepo = LogManager.GetRepository(typeof(App).Assembly);

            XmlConfigurator.Configure(logRepo, new FileInfo(path));

            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            log.InfoFormat("log4net initialized for {0}", typeof(App).Assembly.FullName);
        }
    }
}
