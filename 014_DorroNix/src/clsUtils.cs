/*
 * Static helpers that build file names from the current time, test text for printable ASCII, pick
 * transformer winding labels for demagnetization, and sort file names by their timestamps.
 */
using System;

namespace DorroNix
{
  public class clsUtils
  {
    public static string strSet_file_name(string strPrefix, string strExtension)
    {
      string strFn;
      string strRet;

      // DateTime.Now.ToString follows the current culture, so its separators vary. Only '/' and
      // ':' are replaced afterwards, and the prefix and extension pass through the same
      // replacement.
      strFn= strPrefix + " " + DateTime.Now.ToString()
          + "." + strExtension;
      strRet = strDateTimeFmt_to_FileFmt(strFn);

      return strRet;
    }

    public static string strDateTimeFmt_to_FileFmt(string strName)
    {
      string strRet = "";
      char c;

      foreach (System.Char c_loopVariable in strName)
      {
        c = c_loopVariable;
        // Example: "Run 1/2 10:15" becomes "Run 1-2 10.15".
        if (c == '/')
        {
          strRet = strRet + '-';
        }
        else if (c == ':')
        {
          strRet = strRet + '.';
        }
        else
        {
          strRet = strRet + c;
        }
      }
      return strRet;
    }

    public static bool bIsAscii(char c)
    {
      bool bRet;
      // Only the printable range, space through tilde, passes; tab, newline and non-ASCII
      // characters give false.
      if ((0x20 <= (int)c) &&
      (0x7E >= (int)c))
      {
        bRet = true;
      }
      else
      {
        bRet = false;
      }
      return bRet;
    }

    public static bool bIsAscii(string strText)
    {
      bool bRet = true;
      char c;

      // An empty string gives true; the loop stops at the first character that is not printable.
      foreach (System.Char c_loopVariable in strText)
      {
        c = c_loopVariable;
        bRet = bIsAscii(c);
        if (!bRet)
        {
          break;
        }
      }
      return bRet;
    }

    public static void vGet_demag_windings(clsCmdFile clsCF, ref string strLowSide, ref string strHighSide)
    {
      // The standard is checked before the vector group, so for ANSI or IEC the winding names are
      // ignored.
      if (clsCF.m_strXfrmrStd == "ANSI")
      {
        strHighSide = "H1-H2";
        strLowSide = "X1-X2";
      }
      else if (clsCF.m_strXfrmrStd == "IEC")
      {
        strHighSide = "1U-1V";
        strLowSide = "2U-2V";
      }
      else if ((clsCF.m_strVectorGroup == "1ph0") || (clsCF.m_strVectorGroup == "1ph6"))
      {
        strHighSide = clsCF.m_strHWinding;
        strLowSide = clsCF.m_strXWinding;
      }
      else
      {
        if (clsCF.m_strHWinding.IndexOf("2") >= 0)
        {
          strHighSide = "A2-B2";
        }
        else
        {
          strHighSide = "A4-B4";
        }
        // Digits are tested in the order 2, 3, 4, so a winding name containing both 2 and 4 gives
        // a2-b2. A name with none of these digits gives a1-b1.
        if (clsCF.m_strXWinding.IndexOf("2") >= 0)
        {
          strLowSide = "a2-b2";
        }
        else if (clsCF.m_strXWinding.IndexOf("3") >= 0)
        {
          strLowSide = "a3-b3";
        }
        else if (clsCF.m_strXWinding.IndexOf("4") >= 0)
        {
          strLowSide = "a4-b4";
        }
        else
        {
          strLowSide = "a1-b1";
        }
      }
    }

    /// <summary>
    /// Sort both lists in order of date & time.
    /// </summary>
    /// <param name="dta">Date & time values.</param>
    /// <param name="straFiles">Corresponding file names.</param>
    public static void vSort_files_by_date_time(ref DateTime[] dta, ref string[] straFiles)
    {
      bool bDoneSorting = false;
      DateTime dt;
      int k;
      string str;

      while (!bDoneSorting)
      {
        bDoneSorting = true;
        // Repeats passes until one makes no swap, which leaves the times in ascending order. Each
        // swap moves a file name together with its time, so the pairs stay matched. The loop bound
        // comes from straFiles, so dta must be at least as long. Equal times are never swapped, so
        // they keep their original order.
        for (k = 0; k < straFiles.Length - 1; k++)
        {
          if (dta[k] > dta[k + 1])
          {
            bDoneSorting = false;
            dt = dta[k];
            dta[k] = dta[k + 1];
            dta[k + 1] = dt;
            str = straFiles[k];
            straFiles[k] = straFiles[k + 1];
            straFiles[k + 1] = str;
          }
        }
      }
    }

  }

}
