/*
 * Finds the newest running instance of the test-results application, creates its version-matched
 * automation object from a ProgID, and then drives it through late-bound InvokeMember calls. Read
 * and Set walk a collection of TagMapRecord entries. For each tag they convert mapped values
 * between list indexes and display strings, then call GetTagOnForm or SetTagOnForm. Every
 * automation call first checks CanRunPrilelixAutomationFunction. That check needs both fields from a
 * successful attach and a live GetVersion reply, and when it fails a message window is shown
 * instead. Set ends with a single RefreshActiveForm, which writes the Refresh tag and then, one
 * second later on a background task, asks for the form to be redrawn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;

namespace PelneRix
{
    public class PrilelixFormTagEditor
    {
        /// <summary>
        /// Set together, and only, in AttachToLatestRaldaVoProcess. Every later automation call is
        /// made as _prilelixAutoType.InvokeMember on _prilelixAutoInstance, so both stay null until an attach
        /// succeeds.
        /// </summary>
        private Type _prilelixAutoType;
        private object _prilelixAutoInstance;
        private const string RaldaVoAutomationStr = "RaldaVo.Automation";
        private PelneRix.Logging.Logger TagEditorLogger = new PelneRix.Logging.Logger(null, false, Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "LogFolder", "LogFile.txt", 50000, 4);
        public PrilelixFormTagEditor()
        {
            // The result is ignored here. If no matching process runs, the fields stay null and
            // every automation method falls back to its no-connection message.
            AttachToLatestRaldaVoProcess();
        }

        /// <summary>
        /// Returns true only after an instance was created from a ProgID built from the newest
        /// process's file version. For example, version 11.2 gives the constant prefix followed by
        /// ".11.2", and version 10.5 gives the prefix followed by ".10".
        /// </summary>
        public bool AttachToLatestRaldaVoProcess()
        {
            bool attachResult = false;
            if (IsPrilelixRunning())
            {
                // Null here means the search threw, including the case where no live match was
                // found, so nothing is attached and false is returned.
                Process lastPrilelixProc = GetLastLaunchedPrilelixProcess();
                if (lastPrilelixProc != null)
                {
                    string automationInstance = RaldaVoAutomationStr;
                    // The version suffix is empty only when the process reports no
                    // FileVersionInfo; in that case the bare prefix is used as the ProgID.
                    string prilelixProcVersion = ParseForRaldaVoVersions(lastPrilelixProc.MainModule.FileVersionInfo);
                    if (!String.IsNullOrEmpty(prilelixProcVersion))
                    {
                        automationInstance += "." + prilelixProcVersion;
                    }

                    TagEditorLogger.Log("Chosen Automation Version: " + automationInstance);
                    _prilelixAutoType = Type.GetTypeFromProgID(automationInstance);
                    if (_prilelixAutoType != null)
                    {
                        _prilelixAutoInstance = Activator.CreateInstance(_prilelixAutoType);
                        attachResult = true;
                    }
                }
            }
            return attachResult;
        }

        public static bool IsPrilelixRunning()
        {
            // Looks at all processes, not only live ones. A true result does not promise that
            // GetLastLaunchedPrilelixProcess will find a usable instance.
            return GetPrilelixProcess() != null;
        }

        private static Process GetPrilelixProcess()
        {
            // The process name is lower-cased before an exact comparison, so a name in any letter
            // case matches.
            return Process.GetProcesses().FirstOrDefault(p => p.ProcessName.ToLower().Equals("raldavo"));
        }
        private Process GetLastLaunchedPrilelixProcess()
        {
            try
            {
                // Uses the same exact, case-insensitive name test as GetPrilelixProcess, but keeps
                // every match so the instances can be compared by start time.
                List<Process> prilelixProcs = new List<Process>(Process.GetProcesses().Where(p => p.ProcessName.ToLower().Equals("raldavo")));
                List<Tuple<Process, DateTime>> tuples = new List<Tuple<Process, DateTime>>();
                foreach (Process proc in prilelixProcs)
                {
                    // Exited processes are left out of the choice and are not logged. If reading
                    // StartTime or MainModule throws, the whole search falls into the catch.
                    if (!proc.HasExited)
                    {
                        tuples.Add(new Tuple<Process, DateTime>(proc, proc.StartTime));
                        TagEditorLogger.Log($"Version: {proc.MainModule.FileVersionInfo.ProductVersion}; Started: {proc.StartTime}; PID: {proc.Id}; Exited: {proc.HasExited.ToString()}");
                    }
                }

                // Sorting by start time ascending and taking Last picks the most recently launched
                // instance. With no live match the list is empty, Last throws, and the catch
                // returns null.
                Tuple<Process, DateTime> lastPrilelixProc = tuples.OrderBy(dt => dt.Item2).ToList().Last();
                TagEditorLogger.Log($"Chosen process: {lastPrilelixProc.Item1.Id}");
                return lastPrilelixProc.Item1;
            }
            catch (Exception ex)
            {
                TagEditorLogger.Log("Failed during search for RaldaVo instances. Exception:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Builds only the version suffix. The major part is always included, and the minor part is
        /// appended only from 11.2 upward and only when it is nonzero. For example, 10.7 gives
        /// "10", 11.1 gives "11", 11.2 gives "11.2", 12.0 gives "12" and 12.3 gives "12.3".
        /// </summary>
        private string ParseForRaldaVoVersions(FileVersionInfo prilelixFileVersionInfo)
        {
            string sProgId = "";
            if (prilelixFileVersionInfo != null)
            {
                // True for every major version below 11, and for 11.0 and 11.1; these keep the
                // bare major number.
                bool noDotAfter11point1 = (prilelixFileVersionInfo.FileMajorPart < 11) ?
                    true : (prilelixFileVersionInfo.FileMajorPart == 11 && prilelixFileVersionInfo.FileMinorPart < 2);
                sProgId += prilelixFileVersionInfo.FileMajorPart.ToString();
                if (!noDotAfter11point1 && prilelixFileVersionInfo.FileMinorPart > 0)
                {
                    sProgId += $".{prilelixFileVersionInfo.FileMinorPart.ToString()}";
                }
            }

            return sProgId;
        }

        /// <summary>
        /// Copies values from the open form into each read-enabled record and clears its dirty
        /// flag. A rejected blank string leaves that record's value and dirty flag as they were.
        /// </summary>
        public void Read(ObservableCollection<TagMapRecord> tagMap)
        {
            if (!CanRunPrilelixAutomationFunction())
            {
                new MessageWindow(_noPrilelixConnMsg, "30");
                return;
            }
            foreach (TagMapRecord tmr in tagMap)
            {
                bool bGoodRead = true;
                if (!tmr.m_ReadEnabled)		// NoEditTag?
                {
                    continue;
                }
                object oReadValue = GetTagOnForm(tmr.Name);

                // treat a single space as an empty test?
                if (oReadValue is string && !tmr.m_ReadEmpty)
                {
                    string sTemp = (string)oReadValue;
                    // Only the empty string and a single space count as blank; longer runs of
                    // spaces are accepted as values.
                    if (sTemp == "" || sTemp == " ")
                    {
                        bGoodRead = false;
                    }
                }

                if (bGoodRead)                                        // Do we have something reasonable?
                {
                    // Translation runs only when the record has a mapping list, the shared
                    // bUseAltTags switch is on, the map is not conditional, and the form returned
                    // a string.
                    if (tmr.m_MapToStringList.Count > 0 && TagMapRecord.bUseAltTags && !tmr.IsConditionalMap() && oReadValue is string)
                    {
                        // support for reading string->string mapped tags.
                        if (tmr.IsMapStringToString())
                        {
                            // we are mapping a string to a string
                            oReadValue = tmr.ReverseLookupStringToString(oReadValue.ToString());
                        }
                        else
                        {
                            // we are mapping the index of either a double (to an int), or a string (here)
                            // to a string
                            int iIndex = tmr.m_MapToStringList.IndexOf(oReadValue.ToString());
                            // An index is stored only when the display string is found in the
                            // list. For example, with the list ["Pass","Fail"] a read of "Fail"
                            // becomes "1", while an unknown string is kept as it is.
                            if (iIndex >= 0)
                            {
                                oReadValue = iIndex.ToString();
                            }
                        }
                    }

                    tmr.m_oValue = oReadValue;
                    tmr.m_bDirty = false;
                }
            }
        }

        // set tags in the tag map on the active form in RaldaVo
        public void Set(ObservableCollection<TagMapRecord> tagMap, bool bUseAlternate, bool bForceUpdate = false)
        {
            // Records whether any record with a usable tag name was processed, so the form is
            // refreshed once after the loop rather than once per tag.
            bool bFormCouldAutoRefresh = false;
            string sTagName = "";
            foreach (TagMapRecord tmr in tagMap)
            {
                // A record is written only when it is write-enabled and either dirty or forced;
                // every other record is left untouched, including its dirty flag.
                if (!(tmr.m_WriteEnabled && (tmr.m_bDirty | bForceUpdate)))			// tag allows edit and changed?
                {
                    continue;	// no, skip this tag
                }

                sTagName = tmr.Name;							// get Tag Name
                // Blank, "unset" and "xx" names are never written, but their dirty flag is still
                // cleared below.
                if (sTagName != "" && sTagName != "unset" && sTagName != "xx")
                {
                    // An empty m_sValue is written only when m_WriteEmpty allows it. Even when the
                    // write is skipped, the refresh flag below is still set.
                    if (tmr.m_WriteEmpty || tmr.m_sValue != "")
                    {
                        // The record's stored object is sent unchanged unless a mapping below
                        // replaces it.
                        object oTagValue = tmr.m_oValue;					// get oValue (picked)
                        if (tmr.m_MapToStringList.Count > 0 && TagMapRecord.bUseAltTags && !tmr.IsConditionalMap())
                        {
                            // look up correct substitute string
                            // support for writing string->string mapped tags.
                            if (tmr.IsMapStringToString())
                            {
                                // we are mapping a string to a string
                                oTagValue = tmr.LookupStringToString(tmr.m_sValue);
                            }
                            else
                            {
                                // m_iValue picks the display string from the mapping list, so with
                                // ["Pass","Fail"] an index of 1 writes "Fail". An out-of-range
                                // index leaves m_oValue as the value sent.
                                int i_index = tmr.m_iValue;
                                if (i_index >= 0 && i_index < tmr.m_MapToStringList.Count)
                                {
                                    oTagValue = tmr.m_MapToStringList[i_index];
                                }
                            }
                        }

                        // call tag editor to write tag with picked value
                        SetTagOnForm(sTagName, oTagValue);
                    }
                    bFormCouldAutoRefresh = true;
                }
                tmr.m_bDirty = false;						// clear file dirty flag
            }
            // Each per-tag write passes refreshForm as false, so this single refresh after the
            // loop is the only one Set asks for.
            if (bFormCouldAutoRefresh)		// RaldaVo automatically refreshes a single tag that was written to. 
            {
                RefreshActiveForm();
            }
        }

        private bool IsRaldaVoOpen()
        {
            // Unlike GetPrilelixProcess, this matches any process whose lower-cased name merely
            // contains the text. It also requires a main window handle, so a running process with
            // no visible window counts as not open.
            System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcesses().FirstOrDefault(p => p.ProcessName.ToLower().Contains("raldavo"));

            // Is RaldaVo currently open?
            if (proc != null && proc.MainWindowHandle != IntPtr.Zero)
            {
                return true;
            }

            return false;
        }

        // Makes sure objects used to call PRILELIXAutomation functions are available, otherwise prints a generalized alert message.
        private string _noPrilelixConnMsg = "Unable to connect to RaldaVo. Ensure RaldaVo's open and try again.";
        /// <summary>
        /// The null checks run before RaldaVoInstanceStillValid, so the probe call is never made on
        /// a missing type or instance.
        /// </summary>
        public bool CanRunPrilelixAutomationFunction()
        {
            return _prilelixAutoInstance != null && _prilelixAutoType != null && RaldaVoInstanceStillValid();
        }

        /// <summary>
        /// Uses a GetVersion call as a probe. Any exception, including one raised because the
        /// fields are still null, is reported as false rather than thrown.
        /// </summary>
        public bool RaldaVoInstanceStillValid()
        {
            // Check if Raldavo is connected.
            try
            {
                _prilelixAutoType.InvokeMember("GetVersion"
                                            , System.Reflection.BindingFlags.InvokeMethod
                                            , null
                                            , _prilelixAutoInstance
                                            , null);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        // call raldavo tag editor function to write one tag
        public void SetTagOnForm(string tagName, object tagValue, bool refreshForm = false)
        {
            if (!CanRunPrilelixAutomationFunction())
            {
                new MessageWindow(_noPrilelixConnMsg, "30");
                return;
            }

			// The automation call takes the refresh request as a short, 1 or 0.
			short refreshFormFlag = (refreshForm) ? (short)1 : (short)0;
			// All floating and decimal types go through their string form into a float, so a
			// double or decimal is sent with float precision.
			if (tagValue is float || tagValue is double || tagValue is decimal)
			{
                float convertedNum = float.Parse(tagValue.ToString());
                if (float.IsNaN(convertedNum))
                {
                    // A NaN value is not sent as a number; the "NT" string is written in its
                    // place.
                    _prilelixAutoType.InvokeMember("SetVariable", System.Reflection.BindingFlags.InvokeMethod, null, _prilelixAutoInstance, new object[] {-1, tagName, "NT", refreshFormFlag});
                }
                else
                {
                    _prilelixAutoType.InvokeMember("SetVariable", System.Reflection.BindingFlags.InvokeMethod, null, _prilelixAutoInstance, new object[] {-1, tagName, convertedNum, refreshFormFlag});
                }
            }
			else if (tagValue is int)
            {
                _prilelixAutoType.InvokeMember("SetVariable"
                                            , System.Reflection.BindingFlags.InvokeMethod
                                            , null
                                            , _prilelixAutoInstance
                                            , new object[]
                                            {
                                                -1,
                    tagName,
                    (int)tagValue,    // tagValue
                    refreshFormFlag         // refreshForm?
                                            });
			}
			else
            {
                _prilelixAutoType.InvokeMember("SetVariable"
                                            , System.Reflection.BindingFlags.InvokeMethod
                                            , null
                                            , _prilelixAutoInstance
                                            , new object[]
                                            {
                                                -1,
                    tagName,
                    tagValue.ToString(),    // tagValue
                    refreshFormFlag         // refreshForm?
                                            });
            }
			// Traces only to the console, not to TagEditorLogger.
			Console.WriteLine("SetVariable " + tagName + "=" + tagValue.ToString());
		}

        // call raldavo tag editor function to read one tag
        public object GetTagOnForm(string tagName)
        {
            if (!CanRunPrilelixAutomationFunction())
            {
                new MessageWindow(_noPrilelixConnMsg, "30");
                return null;
            }

            // Returns the raw automation result unchanged, so callers such as Read must check its
            // runtime type themselves.
            return _prilelixAutoType.InvokeMember("GetVariable"
                                            , System.Reflection.BindingFlags.InvokeMethod
                                            , null
                                            , _prilelixAutoInstance
                                            , new object[]
                                            {
                                            -1,
                    tagName
                                            });
        }

        // call raldavo tag editor function to refresh active form
        public void RefreshActiveForm()
        {
            if (!CanRunPrilelixAutomationFunction())
            {
                new MessageWindow(_noPrilelixConnMsg, "30");
                return;
            }

            // Built before the task starts and captured by it, so the delayed RefreshForm call
            // gets this same argument array.
            object[] args = new object[]
            {
            -1
            };

            // Goes through SetTagOnForm, so an int value 1 is written to the Refresh tag with
            // refreshForm left at false.
            SetTagOnForm("Refresh", 1);
            // NOTE: We run this function AFTER a SetTagOnForm(...) function, which starts a thread in Automation to reload tags from the db.
            // We delay the refresh by 1000ms to allow enough time for the db to reload before starting the refresh process and finishing.

            Task.Run(() =>  // Running this w/o the task causes the app to freeze until its automatically unlocked by RaldaVo after ~1 second.
            {
                System.Threading.Thread.Sleep(1000); // Wait one second

                _prilelixAutoType.InvokeMember("RefreshForm"
                                                            , System.Reflection.BindingFlags.InvokeMethod
                                                            , null
                                                            , _prilelixAutoInstance
                                                            , args);
            });

        }

        // call raldavo tag editor function to get active database full path
        public string GetActiveDbPath()
        {
            if (!CanRunPrilelixAutomationFunction())
            {
                new MessageWindow(_noPrilelixConnMsg, "30");
                return "";
            }
            // The automation result is cast straight to string, so a non-string return would throw
            // InvalidCastException here; without a connection the method returns an empty string
            // instead.
            return (string)_prilelixAutoType.InvokeMember("GetActivePath"
                                            , System.Reflection.BindingFlags.InvokeMethod
                                            , null
                                            , _prilelixAutoInstance
                                            , null);
        }
	}
}
