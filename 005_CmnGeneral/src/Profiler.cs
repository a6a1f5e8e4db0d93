/*
 * Times code sections with a Stopwatch from construction to Dispose and adds each run to a static
 * per-description total in TaskMap. Single runs that reach a millisecond threshold are reported at
 * once. ReportTaskTimes then prints the count, total and average for every description. TaskMap is
 * shared across threads, and every access here locks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;

namespace CmnGeneral
{
    public class Profiler : IDisposable
    {
        public struct TaskInfo
        {
            /// <summary>
            /// Measured in Stopwatch ticks, not TimeSpan ticks.
            /// </summary>
            public long TotalRunTicks { get; set; }
            public int ExecuteCount { get; set; }
        }

        static Profiler()
        {
            Profiler.DefaultReporter = s =>
            {
                DebugHelp.TRACE("{0}\n", s);
            };

            Profiler.TaskMap = new Dictionary<string, Profiler.TaskInfo>(StringComparer.Ordinal);
        }

        public static Action<string> DefaultReporter { get; set; }

        public static Dictionary<string, Profiler.TaskInfo> TaskMap { get; set; }

        public static void ReportTaskTimes(Action<string> report = null)
        {
            if (report == null)
            {
                report = Profiler.DefaultReporter;
            }

            lock (TaskMap)
            {
                if (TaskMap.Any())
                {
                    StringBuilder builder = new StringBuilder();

                    builder.AppendLine("Profiler - Task times:");

                    // Entries are listed in ordinal order of their descriptions.
                    foreach (var i in TaskMap.OrderBy(t => t.Key).OrderBy(i => i.Key, StringComparer.Ordinal))
                    {
                        // Converts Stopwatch ticks to TimeSpan ticks: with a Frequency of
                        // 3,000,000, 1,500,000 ticks become 1,500,000 × 10,000,000 / 3,000,000 =
                        // 5,000,000, which is half a second.
                        var realTicks = i.Value.TotalRunTicks * TimeSpan.TicksPerSecond / Stopwatch.Frequency;

                        // Every entry Dispose adds has an ExecuteCount of at least 1, so the
                        // average never divides by zero for those entries.
                        builder.AppendLine(String.Format("  Task \"{0}\" - Executed {1} times for a total of {2} ({3} average)",
                            i.Key,
                            i.Value.ExecuteCount,
                            new TimeSpan( realTicks ),
                            new TimeSpan( realTicks / i.Value.ExecuteCount )));
                    }

                    report(builder.ToString());
                }
            }
        }

        /// <summary>
        /// thresholdMs only limits the per-run report; every run is added to TaskMap whatever its
        /// length.
        /// </summary>
        public Profiler(String description, int thresholdMs = 250, Action<string> report = null)
        {
            m_Description = description;
            m_ThresholdMs = thresholdMs;
            m_StopWatch = new Stopwatch();
            m_StopWatch.Start();
            if (report != null)
            {
                m_Report = report;
            }
            else
            {
                m_Report = Profiler.DefaultReporter;
            }
        }

        public void Dispose()
        {
            if (m_Description != null)
            {
                m_StopWatch.Stop();

                lock (TaskMap)
                {
                    TaskInfo info;
                    if (!TaskMap.TryGetValue(m_Description, out info))
                    {
                        info = new TaskInfo();
                    }
                    info.ExecuteCount++;
                    info.TotalRunTicks += m_StopWatch.ElapsedTicks;
                    // TaskInfo is a struct, so the changed copy must be written back into the map.
                    TaskMap[m_Description] = info;
                }

                // With the default of 250, a 300 ms run is reported while a 100 ms run is only
                // counted.
                if (m_StopWatch.ElapsedMilliseconds >= m_ThresholdMs)
                {
                    var elapsed = m_StopWatch.ElapsedTicks * TimeSpan.TicksPerSecond / Stopwatch.Frequency;
                    m_Report(String.Format("Profiler: {0} for task \"{1}\"", new TimeSpan(elapsed), m_Description));
                }
                // Clearing the description makes a second Dispose do nothing, so a run is never
                // counted twice.
                m_Description = null;
            }
        }

        protected Stopwatch m_StopWatch;
        protected string m_Description;
        protected int m_ThresholdMs;

        private Action<string> m_Report;
    }
}
