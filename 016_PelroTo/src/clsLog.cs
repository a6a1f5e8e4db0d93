using System;
using System.IO;
using DorroNix;

namespace PelroTo
{
	class clsLog
	{
		public const string c_strLogFileName = "MTO_Log";
		public const string c_strErrLogFileName = "MTO_Err_Log";
		public const string c_strSSFileName = "MTO_SS";
		public const string c_strLogFileNameDemag = "MTO_LogDemag";
		public const string c_strLogFileSubDir = "MTOLog";
		public const int    c_iNumPCLogFiles = 20;
		public const int    c_iNumOnBoardLogFiles = 5;
		public const int c_MaxMemFileSize = 5000;
		public const string c_strErrLogFileSubDir = "MTOErrLog";

		public DorroNix.eError m_eErr;
		public string ErrMsg													
		{ 
			get {return m_strErrMsg;}
		}
		private string m_strDiagFileName="";
		private string m_strDiagFileNameDemag="";
		private string m_strErrMsg = "";
		private string m_strLogFilePathDemag = "";

		#region Constructor

		public clsLog()
		{
			vMake_file_name(false);
			vLog_init();
		}

		#endregion

		#region Public Methods

		// Called only for demag actions.
		//////////////////////////////
		public void vSet_demag_log_file()
		{
			if (Program.s_clsCF.m_strAction == "DeMag")
			{
				vMake_file_name_Demag();
				vLog_init_demag();
			}
		}
	
		// Append the command file and data file logs to the MTO_Log file.
		// Return T/F if error copying the logs to the MTO_Log file.
		//////////////////////////////////////////////////////////
		public bool bDump_log_file(clsCmdFile clsCF, clsDataFile clsDF, bool bMaintainFiles)
		{
			bool bReturn = true;
			m_strErrMsg = "";
			StreamWriter mtoDiagLog = null;

			try
			{			
				mtoDiagLog = new StreamWriter(clsLog.s_strLogFileAndPath, true);

				// Write errors that occurred close to end of action to log file.
				// Do it first so performance data write is preserved in log report, if executed.
				///////////////////////////////////////////////////////////////////////////////////
				if (clsCF != null)
				{
                    clsCF.vWrite_to_log_file(mtoDiagLog);
				}

				if (clsDF != null)
				{
					clsDF.vWrite_to_log_file(mtoDiagLog);
				}
				mtoDiagLog.Close();
			}
			catch (Exception exc)
			{		
				bReturn = false;
				m_strErrMsg = exc.Message;
			}
			finally
			{
				if (mtoDiagLog != null)
				{
					mtoDiagLog.Dispose();
				}
			}
			if (bMaintainFiles)
			{
				vMaintain_log_files();
			}
			// Copy the Log file so that during a multi-action sequence it won't be deleted.
			// Only copy it if there was an error.
			/////////////////////////////////////////////////////////////////////////////////
			if (m_eErr != eError.ERR_NONE)
			{
				try
				{
					File.Copy(s_strLogFileAndPath,s_strErrLogFileAndPath, true);
				}
				catch (Exception exc)
				{
					Program.eShowMsgBox("Error while creating the error log: \n" + exc.Message, MMessageBox.eMBMsgType.WARNING, MMessageBox.eMBButtons.OK);
				}
			}
			return bReturn;
		}


		// Remove all but the most recent log files.
		////////////////////////////////////////////////
		public void vMaintain_log_files()
		{
			string[] astrAllLogFiles;
			DateTime[] adtLastWriteTime;
			int iNumKeep = Program.s_bInstrument ? c_iNumOnBoardLogFiles : c_iNumPCLogFiles;

            if (Program.s_bInstrument)
			{
                astrAllLogFiles = astrGet_log_files();
                if (astrAllLogFiles.Length > c_iNumOnBoardLogFiles)
                {
                    // Create arrays to sort file names by date/time.
                    ////////////////////////////////////////////
                    adtLastWriteTime = new DateTime[astrAllLogFiles.Length];
                    for (int i = 0; i < astrAllLogFiles.Length; i++)
                    {
                        adtLastWriteTime[i] = Directory.GetLastWriteTime(astrAllLogFiles[i]);
                    }

                    // Sort files by date/time.
                    ///////////////////////////
                    clsUtils.vSort_files_by_date_time(ref adtLastWriteTime, ref astrAllLogFiles);

                    // Delete all but the most recent files.
                    ////////////////////////////////////////
                    int iNumDel = astrAllLogFiles.Length - c_iNumOnBoardLogFiles;

                    if (iNumDel > 0)
                    {
                        for (int i = 0; i < iNumDel; i++)
                        {
                            File.Delete(astrAllLogFiles[i]);
                        }
                    }
                }
			}
			else
			{
                astrAllLogFiles = astrGet_log_files();
                if (astrAllLogFiles.Length > c_iNumPCLogFiles)
                {
                    // Create arrays to sort file names by date/time.
                    ////////////////////////////////////////////
                    adtLastWriteTime = new DateTime[astrAllLogFiles.Length];
                    for (int i = 0; i < astrAllLogFiles.Length; i++)
                    {
                        adtLastWriteTime[i] = Directory.GetLastWriteTime(astrAllLogFiles[i]);
                    }

                    // Sort files by date/time.
                    ///////////////////////////
                    clsUtils.vSort_files_by_date_time(ref adtLastWriteTime, ref astrAllLogFiles);

                    // Delete all but the most recent files.
                    ////////////////////////////////////////
                    int iNumDel = astrAllLogFiles.Length - c_iNumPCLogFiles;

                    if (iNumDel > 0)
                    {
                        for (int i = 0; i < iNumDel; i++)
                        {
                            File.Delete(astrAllLogFiles[i]);
                        }
                    }
                }
			}

			if (Program.s_clsCF.m_strAction == "DeMag")
			{
				astrAllLogFiles = Directory.GetFiles(m_strLogFilePathDemag, "MTO_LogDemag*.txt");
				if (astrAllLogFiles.Length > iNumKeep)
				{
					// Create arrays to sort file names by date/time.
					////////////////////////////////////////////
					adtLastWriteTime = new DateTime[astrAllLogFiles.Length];
					for (int i = 0; i < astrAllLogFiles.Length; i++)
					{
						adtLastWriteTime[i] = Directory.GetLastWriteTime(astrAllLogFiles[i]);
					}

					// Sort files by date/time.
					///////////////////////////
					clsUtils.vSort_files_by_date_time(ref adtLastWriteTime, ref astrAllLogFiles);

					// Delete all but the most recent files.
					////////////////////////////////////////
					int iNumDel = astrAllLogFiles.Length - iNumKeep;

					if (iNumDel > 0)
					{
						for (int i = 0; i < iNumDel; i++)
						{
							File.Delete(astrAllLogFiles[i]);
						}
					}
				}
			}
		}


		// Write to the log file, the date.time and the string.
		//////////////////////////////////////////////////////
		public static void vLog(string strLog)
		{
			try
			{
				strLog = strLog.Insert(0, DateTime.Now.ToString() + ":  ");
				StreamWriter mtoDiagLog = new StreamWriter(clsLog.s_strLogFileAndPath,true);
				mtoDiagLog.WriteLine(strLog);
				mtoDiagLog.Close();
				mtoDiagLog.Dispose();
			}
			catch
			{
			}
		}

        public static void vLog_IVR(string strLog)
        {
        }
 
		// Write to the demag log file, the date.time and the string.
		// Only called if log data is saved (like in measurement) or when verified
		// that data being saved is from a demag executing - not a measurement
		// left in the response queue.
		////////////////////////////////////////////////////////////////////////
		public static void vLog_demag(string strLog)
		{
			if (Program.s_clsCF.m_strAction == "DeMag")
			{
				try
				{
					strLog = strLog.Insert(0, DateTime.Now.ToString() + ":  ");
					StreamWriter mtoDiagLog = new StreamWriter(clsLog.s_strLogFileAndPathDemag, true);
					mtoDiagLog.WriteLine(strLog);
					mtoDiagLog.Close();
					mtoDiagLog.Dispose();
				}
				catch
				{
				}
			}
		}

		#endregion

		#region Private Methods

		// Get the log files, excluding the demag log files.
		private string[] astrGet_log_files()
		{
			return Array.FindAll<string>(Directory.GetFiles(s_strLogFilePath, "MTO_Log*.txt"),
				delegate(string s) { return !Path.GetFileName(s).StartsWith(c_strLogFileNameDemag); });
		}

		// Create the log folders and delete the log file if it exists.
		//////////////////////////////////////
		private void vLog_init()
		{
			if (!Directory.Exists(clsLog.s_strLogFilePath))
			{
				try
				{
					Directory.CreateDirectory(clsLog.s_strLogFilePath);
				}
				catch
				{
					clsLog.s_strLogFilePath = Directory.GetCurrentDirectory();
					clsLog.s_strLogFileAndPath = clsLog.s_strLogFilePath + "\\" + m_strDiagFileName;
				}
			}

			if (File.Exists(clsLog.s_strLogFileAndPath))
			{
				File.Delete(clsLog.s_strLogFileAndPath);
			}
			if (!Directory.Exists(clsLog.s_strErrLogFilePath))
			{
				try
				{
					Directory.CreateDirectory(clsLog.s_strErrLogFilePath);
				}
				catch
				{
					if (Directory.Exists(clsLog.s_strLogFilePath))
					{
						clsLog.s_strErrLogFilePath = clsLog.s_strLogFilePath;
						clsLog.s_strErrLogFileAndPath = clsLog.s_strLogFilePath + "\\" + Path.GetFileName(clsLog.s_strErrLogFileAndPath);
					}
					else
					{
						clsLog.s_strErrLogFilePath = Directory.GetCurrentDirectory();
						clsLog.s_strErrLogFileAndPath = clsLog.s_strErrLogFilePath + "\\" + Path.GetFileName(clsLog.s_strErrLogFileAndPath);
					}
				}
			}
		}

		
		// Create diagnostic log file for demag and delete if exists.
		//////////////////////////////////////////////////////////////////////////////////////////////
		private void vLog_init_demag()
		{
			if (Program.s_clsCF.m_strAction == "DeMag")
			{
				// Check if folder exists, if not try to create it.
				////////////////////////////////////////////////////////////////////////////
				if (!Directory.Exists(m_strLogFilePathDemag))
				{
					try
					{
						Directory.CreateDirectory(m_strLogFilePathDemag);
					}
					catch
					{
						m_strLogFilePathDemag = Directory.GetCurrentDirectory();
						clsLog.s_strLogFileAndPathDemag = m_strLogFilePathDemag + "\\" + m_strDiagFileNameDemag;
					}
				}

				if (File.Exists(clsLog.s_strLogFileAndPathDemag))
				{
					File.Delete(clsLog.s_strLogFileAndPathDemag);
				}
			}
		}

		// Make the file name paths, log and error log.
		///////////////////////////////////////////////
		private void vMake_file_name(bool bSSFile)
		{
			string strMTOPath;

			if (Program.s_strCmdDataFilePath != null && Program.s_strCmdDataFilePath != "")
			{
				strMTOPath = Program.s_strCmdDataFilePath;
			}
			else
			{
				strMTOPath = Directory.GetCurrentDirectory();
			}
			clsLog.s_strLogFilePath = strMTOPath + "\\" + c_strLogFileSubDir;
			if (!bSSFile)
			{
				m_strDiagFileName = clsUtils.strSet_file_name(c_strLogFileName, "txt");
				clsLog.s_strLogFileAndPath = clsLog.s_strLogFilePath + "\\" + m_strDiagFileName;
			
				clsLog.s_strErrLogFilePath = strMTOPath + "\\" + c_strErrLogFileSubDir;
				clsLog.s_strErrLogFileAndPath = clsLog.s_strErrLogFilePath + "\\" + clsUtils.strSet_file_name(c_strErrLogFileName, "txt");
			}
			else
			{
				clsLog.s_strSSFilePath = clsLog.s_strLogFilePath + "\\" + clsUtils.strSet_file_name(c_strSSFileName, "txt");
			}
		}


		// Make the demag log file name path.
		/////////////////////////////////////////////////////
		private void vMake_file_name_Demag()
		{
			if (Program.s_clsCF.m_strAction == "DeMag")
			{
				if (Program.s_strCmdDataFilePath != null && Program.s_strCmdDataFilePath != "")
				{
					this.m_strLogFilePathDemag = Program.s_strCmdDataFilePath;
				}
				else
				{
					this.m_strLogFilePathDemag = Directory.GetCurrentDirectory();
				}
				this.m_strLogFilePathDemag += "\\" + c_strLogFileSubDir;
				this.m_strDiagFileNameDemag = clsUtils.strSet_file_name(c_strLogFileNameDemag, "txt");
				clsLog.s_strLogFileAndPathDemag = this.m_strLogFilePathDemag + "\\" + this.m_strDiagFileNameDemag;
			}
		}

		#endregion

		#region Data Members

		private static string s_strLogFilePath ="";			// Path for all log files.
		private static string s_strLogFileAndPath = "";		// Log file name with full path specification.
		private static string s_strErrLogFilePath = "";		// Path for all error log files.
		private static string s_strErrLogFileAndPath = "";	// Error log file name with full path specification.
		private static string s_strSSFilePath = "";			// Product flow data file name.
		private static string s_strLogFileAndPathDemag = "";// Demag log file with full path specification.
		private static uint s_uiSSLogLineNum = 0;			// Number of lines written to the product flow data file.

		// Construct and log the interface messages for this message.
		/////////////////////////////////////////////////////////////
		public void vLog_SS(string strLine)
		{
			string[] astrMsgParts;
			char[] achSeps = { ',' };
			int iIndex;
			string strLog;
			DateTime dtNow;
			StreamWriter mtoDiagLog = null;

			// Set up the log file lines.
			/////////////////////////////
			astrMsgParts = strLine.Split(achSeps);

			try
			{
			if (astrMsgParts.Length > 0)
			{
				strLog = "";

				// First line of log file.  Title.
				/////////////////////////////////
				if (s_uiSSLogLineNum == 0)
				{
					for (int i = 0; i < astrMsgParts.Length; i++)
					{
						if ((iIndex = astrMsgParts[i].IndexOf(':')) > 0)
						{
							strLog += astrMsgParts[i].Substring(0, iIndex) + ",";
						}
					}

					// Remove the last comma and add a End of Line.
					///////////////////////////////////////////////
					if (strLog.Length > 0)
					{
						strLog = strLog.Substring(0, strLog.Length - 1);
					}
					strLog += "\n";

                    vMake_file_name (true);

					mtoDiagLog = new StreamWriter(clsLog.s_strSSFilePath, true);

					mtoDiagLog.WriteLine(strLog);

					strLog = "";
				}
				
				// Log the time.
				////////////////
				dtNow = DateTime.Now;	
				strLog = dtNow.Hour.ToString() + ":" + dtNow.Minute.ToString() + ":" + dtNow.Second.ToString() + "." +
				  dtNow.Millisecond.ToString() + ",";

				// Add the other data.
				//////////////////////
                for (int i = 0; i < astrMsgParts.Length; i++)
				{
					if ((iIndex = astrMsgParts[i].IndexOf(':')) > 0)
					{
						strLog += astrMsgParts[i].Substring(Math.Min(iIndex+2, astrMsgParts[i].Length)) + ",";
					}
				}
			
				// Remove the last comma.
				///////////////////////////////////////////////
				strLog = strLog.Substring(0, strLog.Length - 1);
				s_uiSSLogLineNum++;

				if (mtoDiagLog == null)
				{
					mtoDiagLog = new StreamWriter(clsLog.s_strSSFilePath, true);
				}

				mtoDiagLog.WriteLine(strLog);

				mtoDiagLog.Close();
				mtoDiagLog.Dispose();
			}
			}
			finally
			{
				if (mtoDiagLog != null)
				{
					mtoDiagLog.Dispose();
				}
			}
		}
		
		#endregion
	}
}
