using System;
using System.IO;

namespace Tests
{
    internal static class DataFile
    {
        /// <summary>
        /// A file in tests/&lt;part&gt;/data, found from the test output folder tests/bin/&lt;config&gt;/&lt;tfm&gt;.
        /// </summary>
        public static string strPath(string strPart, string strFile)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", strPart, "data", strFile));
        }
    }
}
