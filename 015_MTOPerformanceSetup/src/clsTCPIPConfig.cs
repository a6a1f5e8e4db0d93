/**************************************************************************
Filename:       clsTCPIPConfig.cs

Description:    This class encapsulates functions to read and write to a XML
                file that stores the MTO Server TCPIP configuration.
***************************************************************************/
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MMessageBox;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DorroNix;

namespace MTOPerformanceSetup
{
    /// <summary>
    /// Keeps an in-memory list of per-adapter TCPAckFrequency records (description, registry key,
    /// original and new value) and stores it as an XML file in the folder given to the constructor.
    /// bRead fills the list either by converting a comma-separated text file, which is then written
    /// out as XML and deleted, or by parsing the existing XML file. Callers then add, update or
    /// flag entries for deletion and look them up by index or by description, and bWrite rebuilds
    /// the XML file from the list, leaving out flagged entries. bRead does not clear the list
    /// first, so entries from earlier calls stay in it.
    /// </summary>
    public class clsTCPIPConfig
    {
        #region Private Data Members

        /// <summary>
        /// Folder that holds both config files; file names are joined to it with a backslash, so it
        /// should not end in one.
        /// </summary>
        private string m_strTCPIPConfigFilePath = "";
        private const string c_strTCPIPTextConfigFile = "MTO_TCPIPConfig.txt";
        private const string c_strTCPIPXMLConfigFile = "MTO_TCPIPConfig.xml";
        private const string c_strDocElement = "MTOTCPIPCfg";
        private const string c_strAdapter = "Adapter";
        private const string c_strDescription = "Description";
        private const string c_strRegistryKey = "RegistryKey";
        private const string c_strOriginalValues = "OriginalValues";
        private const string c_strTCPAckFrequency = "TCPAckFrequency";
        private const string c_strNewValues = "NewValues";
        /// <summary>
        /// Holds boxed AdapterTCPIPInfo structs. Because they are value types, a changed copy must
        /// be stored back by index, as vUpdate_adapter_info does.
        /// </summary>
        private ArrayList m_alAdapters = new ArrayList();
        /// <summary>
        /// Message of the last caught exception; it is only overwritten on failure, never cleared
        /// on success.
        /// </summary>
        private string m_strErr = "";
        /// <summary>
        /// Set by bRead and read through NumChangedAdapters.
        /// </summary>
        private int m_iNumChangedAdapters= 0;

        #endregion Private Data Members

        #region Public Data Structures

        /// <summary>
        /// One adapter record. An original value of -1 means it could not be parsed, and a new
        /// value of 1 is the fallback when the new value cannot be parsed.
        /// </summary>
        public struct AdapterTCPIPInfo
        {
            public string strDesc;                          //Adapter Description from Win32_NetworkAdapterConfiguration Win32 WMI class
            public string strRegKey;                        //The Registry key for the adapter that identifies the adapter in windows 
            public int iOrigTCPAckFreq;                     //Original TCPAckFrequency value
            public int iNewTCPAckFreq;                      //Calculated new value to achieve required value
            public bool bDelete;                            //If true delete from list before writing XML file.
        }




        #endregion Public Data Structures

        #region Public Acessor Methods
        /// <summary>
        /// Settable so a caller can clear or replace the message between calls.
        /// </summary>
        public string Error
        {
            get
            {
                return m_strErr;
            }
            set
            {
                m_strErr = value;
            }
        }
        /// <summary>
        /// After a text conversion this is the whole list count, after an XML read it is one per
        /// child node of the root element.
        /// </summary>
        public int NumChangedAdapters
        {
            get
            {
                return m_iNumChangedAdapters;
            }
        }
        #endregion Public Acessor Methods

        #region Constructors

        /// <summary>
        /// For example, a path of C:\Cfg gives C:\Cfg\MTO_TCPIPConfig.xml and
        /// C:\Cfg\MTO_TCPIPConfig.txt.
        /// </summary>
        public clsTCPIPConfig(string strPath)
        {
            m_strTCPIPConfigFilePath = strPath;

        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Read in the contents of XML file and populate the m_alAdapters list.
        /// </summary>
        /// <returns>true or false.</returns>
        public bool bRead()
        {
            bool bSuccess = true;
            XmlDocument doc = null;
            // Only the count is reset here; m_alAdapters keeps anything already in it.
            m_iNumChangedAdapters = 0;

            //check for text file
            string strTextFile = m_strTCPIPConfigFilePath + "\\" + c_strTCPIPTextConfigFile;
            // The text file takes priority: if it exists the XML file is not read at all, and the
            // conversion rewrites the XML from the list.
            if (File.Exists(strTextFile) == true)
            {
                bSuccess = bConvert_text_to_xml();
                // Counts every entry in the list, including ones present before this call.
                m_iNumChangedAdapters = m_alAdapters.Count;
            }
            else
            {

                try
                {
                    doc = new XmlDocument();
                    // A missing or malformed file throws here and ends in the catch below with the
                    // exception message in Error.
                    doc.Load(m_strTCPIPConfigFilePath + "\\" + c_strTCPIPXMLConfigFile);
                    XmlNode oNode = doc.DocumentElement.FirstChild;
                    while (oNode != null)
                    {
                        // Every child node of the root becomes an entry, whatever its name;
                        // unknown children inside it are ignored.
                        m_iNumChangedAdapters++;
                        AdapterTCPIPInfo aInfo = new AdapterTCPIPInfo();
                        XmlNodeList oChildren = oNode.ChildNodes;
                        for (int i = 0; i < oChildren.Count; i++)
                        {
                            string strVal = oChildren[i].InnerText;
                            switch (oChildren[i].Name)
                            {
                                // The Adapter element is the node being walked, so a child with
                                // that name carries nothing to read.
                                case c_strAdapter:
                                    break;
                                case c_strDescription:
                                    aInfo.strDesc = strVal;
                                    break;
                                case c_strRegistryKey:
                                    aInfo.strRegKey = strVal;
                                    break;
                                case c_strOriginalValues:
                                    // The original value sits one level deeper, as
                                    // OriginalValues/TCPAckFrequency.
                                    XmlNode xml_node = oChildren.Item(i);
                                    if (xml_node.HasChildNodes)
                                    {
                                        XmlNodeList cnChildren = xml_node.ChildNodes;
                                        for (int c = 0; c < cnChildren.Count; c++)
                                        {
                                            strVal = cnChildren[c].InnerText;
                                            switch (cnChildren[c].Name)
                                            {
                                                case c_strTCPAckFrequency:
                                                    try
                                                    {
                                                        int iTcpAckFreq = Convert.ToInt32(strVal);
                                                        aInfo.iOrigTCPAckFreq = iTcpAckFreq;
                                                    }
                                                    catch
                                                    {
                                                        // An unparsable original value is stored as -1, and
                                                        // bWrite writes it back as "-1".
                                                        aInfo.iOrigTCPAckFreq = -1;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }

                                    }
                                    break;
                                case c_strNewValues:
                                    // New value is read the same way from
                                    // NewValues/TCPAckFrequency.
                                    XmlNode xnNew = oChildren.Item(i);
                                    if (xnNew.HasChildNodes)
                                    {
                                        XmlNodeList cnChildren = xnNew.ChildNodes;
                                        for (int c = 0; c < cnChildren.Count; c++)
                                        {
                                            strVal = cnChildren[c].InnerText;
                                            switch (cnChildren[c].Name)
                                            {
                                                case c_strTCPAckFrequency:
                                                    try
                                                    {
                                                        int iTcpAckFreq = Convert.ToInt32(strVal);
                                                        aInfo.iNewTCPAckFreq = iTcpAckFreq;
                                                    }
                                                    catch
                                                    {
                                                        // An unparsable new value falls back to 1.
                                                        aInfo.iNewTCPAckFreq = 1;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }

                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Records read from file are never flagged for deletion.
                        aInfo.bDelete = false;
                        m_alAdapters.Add(aInfo);
                        oNode = oNode.NextSibling;

                    }
                }
                catch (Exception oErr)
                {
                    // Entries added before the failing node stay in the list.
                    m_strErr = oErr.Message;
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the text file one line per adapter, split on commas: field 1 is the description,
        /// with one leading and one trailing double quote removed, field 2 is the registry key,
        /// field 6 the original and field 7 the new value; other fields are ignored. For example,
        /// 0,"Adapter A",KEY,x,y,z,2,1 gives description Adapter A, key KEY, original 2, new 1. On
        /// success the list is written as XML and the text file is deleted.
        /// </summary>
        public bool bConvert_text_to_xml()
        {
            string aLine = "";
            string strFile = m_strTCPIPConfigFilePath + "\\" + c_strTCPIPTextConfigFile;
            StreamReader objReader = null;
            bool bSuccess = true;
            string[] aFields;
            int j;
            AdapterTCPIPInfo aInfo;
            // The StreamReader constructor throws when the file cannot be opened, and that
            // exception is not caught in this method.
            objReader = new StreamReader(strFile);
            if (objReader != null)
            {
                while ((aLine = objReader.ReadLine()) != null)
                {
                    try
                    {
                        bool bAdd = false;
                        aFields = aLine.Split(',');
                        // A line with one field, or an empty field 1, throws here; the catch below
                        // records the error and reading goes on with the next line.
                        if (aFields[1][0] == '\"')
                        {
                            aFields[1] = aFields[1].Remove(0, 1);
                        }
                        if (aFields[1][aFields[1].Length - 1] == '\"')
                        {
                            aFields[1] = aFields[1].Remove(aFields[1].Length - 1);
                        }
                        // Adapters are matched by description only; the first line for a
                        // description wins and later duplicates are skipped.
                        if (m_alAdapters.Count == 0)
                            bAdd = true;
                        else
                        {
                            for (j = 0; j < m_alAdapters.Count; j++)
                            {
                                aInfo = (AdapterTCPIPInfo)m_alAdapters[j];
                                if (aInfo.strDesc == aFields[1])
                                {
                                    break;
                                }
                            }
                            // The loop ran to the end without a match, so the description is new.
                            if (j >= m_alAdapters.Count)
                            {
                                bAdd = true;
                            }
                        }
                        if (bAdd)
                        {
                            aInfo = new AdapterTCPIPInfo();
                            aInfo.strDesc = aFields[1];
                            // A line with only two fields throws here, while missing fields 6 or 7
                            // are absorbed by the inner catches below.
                            aInfo.strRegKey = aFields[2];
                            try
                            {
                                aInfo.iOrigTCPAckFreq = Convert.ToInt32(aFields[6]);
                            }
                            catch
                            {
                                aInfo.iOrigTCPAckFreq = -1;
                            }
                            try
                            {
                                aInfo.iNewTCPAckFreq = Convert.ToInt32(aFields[7]);
                            }
                            catch
                            {
                                aInfo.iNewTCPAckFreq = 1;
                            }

                            aInfo.bDelete = false;
                            m_alAdapters.Add(aInfo);
                        }
                    }
                    catch (Exception oerr)
                    {
                        // One bad line makes the whole conversion fail, so the XML is not written
                        // and the text file stays for the next bRead.
                        bSuccess = false;
                        m_strErr = oerr.Message;
                    }
                }
                objReader.Close();
                if (bSuccess == true)
                {
                    string strTextFile = m_strTCPIPConfigFilePath + "\\" + c_strTCPIPTextConfigFile;
                    // The text file is deleted only after the XML is written, so the next bRead
                    // takes the XML path.
                    if(bWrite() == true)
                    {
                        File.Delete(strTextFile);
                    }
                    else
                        bSuccess = false;
                }
            }
            else
                bSuccess = false;
            return bSuccess;
        }
        /// <summary>
        /// Adds the record only if no entry has the same description; otherwise the call does
        /// nothing. The added record always has bDelete cleared.
        /// </summary>
        public void vAdd_adapter_info(AdapterTCPIPInfo aInfoNew)
        {
            AdapterTCPIPInfo aInfo;
            int i;
            for (i = 0; i < m_alAdapters.Count; i++)
            {
                aInfo = (AdapterTCPIPInfo)m_alAdapters[i];
                if (aInfo.strDesc == aInfoNew.strDesc)
                {
                    break;
                }
            }
            if (i >= m_alAdapters.Count)
            {
                aInfoNew.bDelete = false;
                m_alAdapters.Add(aInfoNew);
            }
        }
        /// <summary>
        /// For the first entry with the same description, bUpdate true replaces the whole record,
        /// including its bDelete flag, and false only flags it for deletion. If no description
        /// matches, the list is unchanged.
        /// </summary>
        public void vUpdate_adapter_info(AdapterTCPIPInfo aiUpdate, bool bUpdate)
        {
            AdapterTCPIPInfo aInfo;
            int i;
            for (i = 0; i < m_alAdapters.Count; i++)
            {
                aInfo = (AdapterTCPIPInfo)m_alAdapters[i];
                if (aInfo.strDesc == aiUpdate.strDesc)
                {
                    if (bUpdate)
                        aInfo = aiUpdate;
                    else
                        aInfo.bDelete = true;
                    // The loop variable is a copy of the boxed struct, so the change only takes
                    // effect once stored back into the list.
                    m_alAdapters[i] = aInfo;
                    return;
                }
            }
        }

        /// <summary>
        /// Write to XML file.
        /// </summary>
        /// <returns>true or false</returns>
        public bool bWrite()
        {
            // Returns true only if the file was fully written and closed; any exception leaves the
            // message in Error.
            bool bSuccess = false;
            XmlWriter xw = null;
            try
            {
                string strAppSettingsFile = m_strTCPIPConfigFilePath + "\\" + c_strTCPIPXMLConfigFile;
                if (File.Exists(strAppSettingsFile))
                {
                    // The existing file is removed before the new one is created, so the output
                    // holds only the current list.
                    File.Delete(strAppSettingsFile);
                }
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.Indent = true;
                xmlSettings.Encoding = System.Text.Encoding.UTF8;
                xw = XmlWriter.Create(strAppSettingsFile, xmlSettings);
                if (xw != null)
                {
                    xw.WriteStartDocument();
                    xw.WriteStartElement(c_strDocElement);
                    for (int i = 0; i < m_alAdapters.Count; i++)
                    {
                        AdapterTCPIPInfo ai = (AdapterTCPIPInfo)m_alAdapters[i];
                        // Flagged entries are left out of the file but stay in the list.
                        if (ai.bDelete == false)
                        {
                            // Produces Adapter with Description, RegistryKey,
                            // OriginalValues/TCPAckFrequency and NewValues/TCPAckFrequency, the
                            // same layout bRead parses.
                            xw.WriteStartElement(c_strAdapter);
                            xw.WriteElementString(c_strDescription, ai.strDesc);
                            xw.WriteElementString(c_strRegistryKey, ai.strRegKey);
                            xw.WriteStartElement(c_strOriginalValues);
                            xw.WriteElementString(c_strTCPAckFrequency, ai.iOrigTCPAckFreq.ToString());
                            xw.WriteFullEndElement();
                            xw.WriteStartElement(c_strNewValues);
                            xw.WriteElementString(c_strTCPAckFrequency, ai.iNewTCPAckFreq.ToString());
                            xw.WriteFullEndElement();
                            xw.WriteFullEndElement();
                        }
                    }
                }
                if (xw != null)
                {
                    // Close writes the remaining end elements and flushes the file; it is only
                    // reached if no exception occurred.
                    xw.Close();
                }
                bSuccess = true;
            }
            catch (Exception e)
            {
                m_strErr = e.Message;
                bSuccess = false;
            }
            return bSuccess;
        }
        /// <summary>
        /// An index at or past the end returns false with a default record (null strings, zero
        /// values, bDelete false). A negative index makes ArrayList throw instead.
        /// </summary>
        public bool bGet_adapter_info(out AdapterTCPIPInfo aInfo, int iIndex)
        {
            bool bRetVal;
            if (iIndex >= m_alAdapters.Count)
            {
                bRetVal = false;
                aInfo = new AdapterTCPIPInfo();
            }
            else
            {
                bRetVal = true;
                aInfo = (AdapterTCPIPInfo)m_alAdapters[iIndex];
            }
            return bRetVal;
        }
        /// <summary>
        /// Returns the first entry whose description matches, including entries flagged for
        /// deletion. With no match, aiInfo is left as the caller passed it and the result is false.
        /// </summary>
        public bool bFind_adapter_info(ref AdapterTCPIPInfo aiInfo, string strDesc)
        {
            AdapterTCPIPInfo aInfo;
            bool bRetVal = false;
            for (int i= 0; i < m_alAdapters.Count;i++)
            {
                aInfo = (AdapterTCPIPInfo)m_alAdapters[i];
                if (aInfo.strDesc == strDesc)
                {
                    aiInfo = aInfo;
                    bRetVal = true;
                    break;
                }
            }
            return bRetVal;
        }


        #endregion Public Methods
    }
}
