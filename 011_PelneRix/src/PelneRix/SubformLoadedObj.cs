/*
 * Holds sub-form data in two kinds of record. SubformObj is a reference to a sub-form (name,
 * prefix, code, parent flag), whose base name drops any path. SubformLoadedObj is a cache entry
 * for a sub-form's XAML kept in a local file under the form directory, with its content and a UTC
 * timestamp. The stamp is compared with the file's last write time using a two-second tolerance.
 * WriteLocal stamps the file with m_TimeStamp, so a freshly written file compares as neither older
 * nor newer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PelneRix
{
    public class SubformObj
    {
        public string Code = "";
        public bool IsParent = false;
        public string m_Name = "";
        public string Prefix = "";
        public string m_BaseName
        {
            get
            {
                string Base = m_Name;
                // Path.GetFileName is used only when a '/' is present, so "forms/Header" gives
                // "Header" while a name containing only backslashes is returned whole.
                if (Base.Contains('/'))
                {
                    Base = Path.GetFileName(m_Name);
                }
                return Base;
            }
        }
    }
    public class SubformLoadedObj
    {
        public DateTime m_TimeStamp;
        public string m_FileContent = "";//Actual Code Content
        public string m_FilePath;// Local content
        public string m_Name = "";//Subform Name in the form
        public SubformLoadedObj(string FormName,string FormDir)
        {
            m_Name = FormName;
            // For example, name "Header" with directory "Forms" gives "Forms\Header.xaml".
            m_FilePath = FormDir + "\\" + FormName + ".xaml";
        }
        public SubformLoadedObj GetClone()
        {
            // The file path is passed as the directory, so the constructor builds an unused path
            // that the initializer then replaces with the original m_FilePath. m_TimeStamp is not
            // copied, so the clone's stamp is default(DateTime).
            return new SubformLoadedObj(m_Name, m_FilePath)
            {
                m_FileContent = m_FileContent,
                m_FilePath = m_FilePath
            };
        }
        public void SetTimeStampToNow()
        {
            // UTC is used so the stamp compares directly with GetLastWriteTimeUtc.
            m_TimeStamp = DateTime.UtcNow;
        }
        public bool Exists()
        {
            return File.Exists(m_FilePath);
        }
        /// <summary>
        /// Returns true when the file was written more than two seconds after the stamp. A stamp at
        /// 10:00:00 and a file written at 10:00:05 give a difference of -5, so true. It returns
        /// false when the file does not exist.
        /// </summary>
        public bool IsOlder()
        {
            bool Older = false;
            if (Exists())
            {
                DateTime fileWriteTime = File.GetLastWriteTimeUtc(m_FilePath);
                double dif = (m_TimeStamp - fileWriteTime).TotalSeconds;
                if (dif < -2)
                {
                    Older = true;
                }
                return Older;
            }
            else
            {
                return File.Exists(m_FilePath);
            }
        }
        /// <summary>
        /// Returns true when the stamp is more than two seconds later than the file's write time.
        /// Within two seconds either way, both this and IsOlder return false, and a missing file
        /// also gives false.
        /// </summary>
        public bool IsNewer()
        {
            bool Newer = true;
            if (Exists())
            {
                DateTime fileWriteTime = File.GetLastWriteTimeUtc(m_FilePath);
                double dif = (m_TimeStamp - fileWriteTime).TotalSeconds;
                if (dif > 2)
                {
                    Newer = true;
                }
                else
                {
                    Newer = false;
                }
                return Newer;
            }
            else
            {
                return File.Exists(m_FilePath);
            }
        }
        public void WriteLocal()
        {
            string Dir = Path.GetDirectoryName(m_FilePath);
            if (!Directory.Exists(Dir))
            {
                Directory.CreateDirectory(Dir);
            }
            // FileMode.Create truncates an existing file, so the old content is fully replaced.
            using (FileStream outputStream = new FileStream(m_FilePath, FileMode.Create, FileAccess.Write))
            {
                byte[] NewCode = Encoding.UTF8.GetBytes(m_FileContent);
                outputStream.Write(NewCode, 0, NewCode.Length);
                // flushToDisk forces the bytes through the OS cache before the write time is set.
                outputStream.Flush(flushToDisk: true);
            }
            // The write time is set to the stamp so that later IsOlder and IsNewer calls see a
            // match. m_TimeStamp must be set first, because a default DateTime lies before the
            // earliest file time the OS accepts and makes this call throw.
            File.SetLastWriteTimeUtc(m_FilePath, m_TimeStamp);
        }
    }
}
