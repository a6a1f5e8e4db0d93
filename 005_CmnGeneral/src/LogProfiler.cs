/*
 * Reports the start and end of a code section through a delegate. The constructor reports the
 * start and Dispose reports the end, both tagged with the same new Guid, so a using block brackets
 * the section. Format and Format2 build the description with String.Format.
 */
using System;
using log4net;
using System.Reflection;

namespace CmnGeneral
{
    public class LogProfiler : IDisposable
    {
        static public LogProfiler.ReportProfileSection DefaultReporter {get;set;}

        public delegate void ReportProfileSection(Guid sectionID, string description, bool bStart);

        static private readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        protected Guid m_SectionID;
        protected String m_Description;

        private LogProfiler.ReportProfileSection m_Report;

        static LogProfiler()
        {
            // The default reporter logs the description only on start, so end lines must be
            // matched to their start by the Guid.
            LogProfiler.DefaultReporter = delegate(Guid sectionID, string description, bool bStart)
            {
                log.InfoFormat("{0} section {1}: {2}",
                    bStart ? "Starting" : "Ending",
                    sectionID,
                    bStart ? description : "");
            };
        }

        static public IDisposable Format(String format, params Object[] parameters)
        {
            return new LogProfiler(String.Format(format, parameters));
        }

        static public IDisposable Format2(LogProfiler.ReportProfileSection report, String format, params Object[] parameters)
        {
            return new LogProfiler(String.Format(format, parameters), report);
        }

        public LogProfiler(String description, LogProfiler.ReportProfileSection report = null)
        {
            m_SectionID = Guid.NewGuid();
            m_Description = description;
            if (report != null)
            {
                m_Report = report;
            }
            else
            {
                // The reporter is captured at construction, so changing DefaultReporter later
                // leaves existing sections reporting to the old one.
                m_Report = DefaultReporter;
            }
            m_Report(m_SectionID, m_Description, true);
        }

        public void Dispose()
        {
            m_Report(m_SectionID, m_Description, false);
        }
    }
}
