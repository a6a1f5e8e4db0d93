/*
 * Configures log4net for the calling assembly's repository from an XML file and publishes the log
 * folder as a global property. The config file and the log folder both default from the running
 * executable's path.
 */
using System;
using System.Linq;
using log4net;
using log4net.Config;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace CmnGeneral
{
	public static class Log4Net
	{
		public static void Configure( string configFile = null, string logFolder = null )
		{
			string processFileName;
			using( Process currentProcess = Process.GetCurrentProcess() )
			{
				processFileName = currentProcess.MainModule.FileName;
			}
	
			if( String.IsNullOrEmpty( configFile ) )
				configFile = Path.ChangeExtension( processFileName, ".log4net.config" );

			if( String.IsNullOrEmpty( logFolder ) )
				logFolder = Path.Combine( @"RaldaVo", Path.GetFileNameWithoutExtension( processFileName ) );

			// A relative config path resolves against the executable's directory, and a relative
			// log folder resolves under CommonApplicationData.
			string configFilePath = Path.IsPathRooted( configFile ) ? configFile : Path.Combine( Path.GetDirectoryName( processFileName ), configFile );
			string programDataFolder = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData );
			string logFolderPath = Path.IsPathRooted( logFolder ) ? logFolder : Path.Combine( programDataFolder, logFolder );

			Assembly callingAssembly = Assembly.GetCallingAssembly();

			// The property is set before XmlConfigurator runs, so appenders built from the config
			// can refer to it.
			log4net.GlobalContext.Properties[ "LogFolderPath" ] = logFolderPath;

			Trace.WriteLine( "Configuring log4net from \"" + configFilePath + "\"" );

			log4net.Config.XmlConfigurator.Configure( LogManager.GetRepository( callingAssembly ), new FileInfo( configFilePath ) );

			Log4Net.log = LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

			Log4Net.log.Info( String.Format( "log4net initialized for {0}.", callingAssembly.GetName() ) );
		}

		static private ILog log;
	}
}
