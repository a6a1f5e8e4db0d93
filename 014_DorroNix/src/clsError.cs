/*
 * Loads a language-specific XML table of error texts and turns numeric error codes into display
 * strings. The constructor or vRe_init calls bRead_error_file, which tries the current directory
 * first and then the supplied alternate path. If the requested language fails in both places, it
 * loads en-US instead. Each failed attempt leaves its exception message in one of four flag/string
 * pairs. strGet_error then finds the ERR_<code> element in the loaded document, can follow its
 * ERR_MSG attribute to a shared MSG_<n> text, and appends the code in parentheses.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;

namespace DorroNix
{
  public class clsError
  {
    private const string c_strLanguageDir = "MTOLanguage";
    /// <summary>
    /// Only MODEL_MWA changes output: strGet_error then rewrites every MTO in the message as MWA.
    /// </summary>
    private eMTOModel m_eModel = eMTOModel.MODEL_MTO_NONE;
    public string m_strError = "";
    public string m_strErrorAlt = "";
    public string m_strErrorEng = "";
    public string m_strErrorEngAlt = "";

    /// <summary>
    /// True while the requested language is being loaded, so bRead_error_file records failures in
    /// m_bError/m_bErrorAlt. False during the en-US fallback, which sends failures to the Eng pair
    /// instead.
    /// </summary>
    private bool m_bLanguage_read = true;
    public eError m_iLastErr;
    private XmlDocument m_xmlError;
    private bool m_bFactory;

    public eMTOModel Model { get => m_eModel; set => m_eModel = value; }
    public bool Factory { get => m_bFactory; set => m_bFactory = value; }

    public bool m_bError;
    public bool m_bErrorAlt;
    public bool m_bErrorEng;
    public bool m_bErrorEngAlt;



    #region Error functions
    public clsError(string strLanguage, string strAltPath)
    {
      if (!bRead_error_file(strAltPath, strLanguage))
      {
        // Clearing the flag before the en-US attempt keeps the fallback's failures from
        // overwriting those recorded for the requested language.
        m_bLanguage_read = false;
        //No: load EN last time
        bRead_error_file(strAltPath, "en-US");
      }
    }

    public void vRe_init(string strLanguage, string strAltPath)
    {
      m_bLanguage_read = true;
      // Clears the results of any previous load so the flags and texts describe only this reload.
      m_bError = m_bErrorAlt = m_bErrorEng = m_bErrorEngAlt = false;
      m_strError = m_strErrorAlt = m_strErrorEng = m_strErrorEngAlt = "";
      if (!bRead_error_file(strAltPath, strLanguage))
      {
        m_bLanguage_read = false;
        //No: load EN last time
        bRead_error_file(strAltPath, "en-US");
      }
    }


    /// <summary>
    /// Make file name with preferred language and path.
    /// </summary>
    private string strMake_file_name(string strPath, string strLanguage)
    {
      string strFullPath;
      string strRet;

      if (strPath != "")
      {
        // Backslash separators are hard-coded. Example: path C:\App and language de-DE give
        // C:\App\MTOLanguage\MTO_Error de-DE.xml, with a space before the language. An empty path
        // gives a path relative to the current directory.
        strFullPath = strPath + "\\";
      }
      else
      {
        strFullPath = "";
      }
      //Add label directory
      strFullPath += c_strLanguageDir + "\\";
      //Add error file name
      strFullPath += "MTO_Error ";
      strFullPath += strLanguage;
      strFullPath += ".xml"; 

      strRet = strFullPath;
      return strRet;
    }

    /// <summary>
    /// Read error file.  Sets m_bErrorAlt, m_strErrorAlt.
    /// </summary>
    private bool bRead_error_file(string strAltPath, string strLanguage)
    {
      bool bRet = true;
      string strFullPath = strMake_file_name(Directory.GetCurrentDirectory(), strLanguage);

      // At most two attempts. A successful load jumps i to 2. The first failure raises i to 1 and
      // switches to the alternate path. The second failure ends the loop and makes the method
      // return false.
      for (int i = 0; i < 2;)
      {
        try
        {
          m_xmlError = new XmlDocument();
          m_xmlError.Load(strFullPath);

          i = 2;  //Setup success break from this loop
        }
        catch (Exception psException)
        {
          if ((++i) == 1)
          {
            //Failed to load from local directory, try alt path
            strFullPath = strMake_file_name(strAltPath, strLanguage);
            if (m_bLanguage_read)
            {
              m_bError = true;
              m_strError = psException.Message;
            }
            else
            {
              m_bErrorEng = true;
              m_strErrorEng = psException.Message;
            }
          }
          else
          {
            i = 2;
            bRet = false;
            if (m_bLanguage_read)
            {
              m_bErrorAlt = true;
              m_strErrorAlt = psException.Message;
            }
            else
            {
              m_bErrorEngAlt = true;
              m_strErrorEngAlt = psException.Message;
            }
          }
        }
      }

      return bRet;
    }

    public string strGet_error(eError eID)
    {
      string strErr;
      string strID;
      XmlNodeList errList;

      // Example: a code whose numeric value is 42 is looked up as element ERR_42 and, when found,
      // shown as its text plus " (42)". When no such element exists or no document is loaded, just
      // "42" is returned.
      strID = ((int)eID).ToString();
      if (m_xmlError != null)
      {
        errList = m_xmlError.GetElementsByTagName("ERR_" + strID);
        if (errList.Count > 0)
        {
          // Non-factory mode may swap the entry's own text for a shared message through its
          // ERR_MSG attribute; factory mode shows the entry's own text.
          if (!m_bFactory)
          {
            //User error message
            strErr = strGet_error_category_msg(errList);
          }
          else
          {
            //Factory error message
            strErr = errList[0].InnerText;
          }
          strErr = strErr + " (" + strID + ")";
        }
        else
        {
          strErr = strID;
        }
      }
      else
      {
        strErr = strID;  //No language file
      }

      // Runs after the code is appended and replaces every occurrence in the whole string.
      if (m_eModel == eMTOModel.MODEL_MWA)
      {
        //Replace any MTO's with MWA
        strErr = strErr.Replace("MTO", "MWA");
      }
      return strErr;
    }
    public bool bEthernet_err(eError iErr)
    {
      bool bRet = false;

      // Only these two codes count as Ethernet errors; every other code gives false.
      if (iErr == eError.ERR_ETHERNET_NO_LINK || iErr == eError.ERR_ETHERNET_ABORTED)
      {
        bRet = true;
      }

      return bRet;
    }

    private string strGet_error_category_msg(XmlNodeList elemList)
    {
      string strRet;
      // Example: for <ERR_42 ERR_MSG="7">detail</ERR_42> this returns the text of the first MSG_7
      // element. If no MSG_7 exists or the attribute is absent, it returns "detail". Only the
      // first element of each name is used.
      XmlNode xnIndex = elemList.Item(0);
      XmlNode xnIndex2;
      XmlAttributeCollection coll;


      coll = xnIndex.Attributes;
      xnIndex2 = coll.GetNamedItem("ERR_MSG");
      if (xnIndex2 != null)
      {
        XmlNodeList elemList2 = m_xmlError.GetElementsByTagName("MSG_" + xnIndex2.InnerText);
        if (elemList2.Count > 0)
        {
          strRet = elemList2[0].InnerText;
        }
        else
        {
          strRet = elemList[0].InnerText;
        }
      }
      else
      {
        strRet = elemList[0].InnerText;
      }

      return strRet;
    }

    #endregion
  }
}
