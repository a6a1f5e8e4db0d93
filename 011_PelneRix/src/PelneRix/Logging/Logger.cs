/*
 * A small text log: each Log call appends a time-stamped line to Folder\FileName under BaseDir.
 * When the file passes MaxFileSize bytes it is moved to FileName.1 (older ones to .2 and on, up to
 * MaxFiles), and a new file is started. Echo also writes each line to the console.
 */
using System;
using System.IO;

namespace PelneRix.Logging
{
    public class Logger
    {
        protected object m_Owner;
        protected bool m_bEcho;
        protected string m_FilePath;
        protected int m_MaxFileSize;
        protected int m_MaxFiles;
        private readonly object m_Lock = new object();

        public Logger(object Owner, bool bEcho, string BaseDir, string Folder, string FileName, int MaxFileSize, int MaxFiles)
        {
            m_Owner = Owner;
            m_bEcho = bEcho;
            m_FilePath = Path.Combine(BaseDir ?? "", Folder ?? "", FileName);
            m_MaxFileSize = MaxFileSize;
            m_MaxFiles = MaxFiles;
        }

        public void Log(string Message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Message;
            if (m_bEcho)
                Console.WriteLine(line);
            try
            {
                lock (m_Lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(m_FilePath));
                    FileInfo fi = new FileInfo(m_FilePath);
                    if (fi.Exists && fi.Length > m_MaxFileSize)
                        Roll();
                    File.AppendAllText(m_FilePath, line + Environment.NewLine);
                }
            }
            catch
            {
                // a log that can't be written must not stop the caller
            }
        }

        protected void Roll()
        {
            for (int i = m_MaxFiles - 1; i >= 1; i--)
            {
                string older = m_FilePath + "." + i;
                if (File.Exists(older))
                {
                    if (i + 1 >= m_MaxFiles)
                        File.Delete(older);
                    else
                        File.Copy(older, m_FilePath + "." + (i + 1), true);
                }
            }
            File.Copy(m_FilePath, m_FilePath + ".1", true);
            File.Delete(m_FilePath);
        }
    }
}
