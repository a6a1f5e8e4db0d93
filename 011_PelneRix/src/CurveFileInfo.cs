/*
 * A plain data holder for one curve file's location, found flag, descriptive strings, two
 * candidate string lists and modification time. GetClone copies each settable member into a new
 * instance.
 */
using System;
using System.Collections.Generic;

public class CurveFileInfo
{
	//col:		Filename				Found	Type		Mfg			Model		Family		TripUnit	CurveName
			
	public string m_FilePath		{ get; set; }
	public bool m_bFound;

	public string m_Type			{ get; set; }
	public List<string> m_MfgList;
	public string m_Mfg			{ get; set; }
	public List<string> m_ModelList;
	public string m_Model			{ get; set;	}
	public string m_Family			{ get; set; }
	public string m_TripUnit		{ get; set; }
	public string m_CurveName		{ get; set; }
	public DateTime m_LastModTime	{ get; set; }
	/// <summary>
	/// This is a getter only, so every instance reports 30 and GetClone needs nothing to copy for
	/// it.
	/// </summary>
	public int m_FontSize			{ get { return 30; } }

	public CurveFileInfo GetClone()
	{
		CurveFileInfo complay = new CurveFileInfo();
		complay.m_bFound = m_bFound;
		complay.m_CurveName = m_CurveName;
		complay.m_Family = m_Family;
		complay.m_FilePath = m_FilePath;
		complay.m_LastModTime = m_LastModTime;
		complay.m_Mfg = m_Mfg;
		// Only the list references are copied, so the clone and the source share the same
		// manufacturer and model lists.
		complay.m_MfgList = m_MfgList;
		complay.m_Model = m_Model;
		complay.m_ModelList = m_ModelList;
		complay.m_TripUnit = m_TripUnit;
		complay.m_Type = m_Type;

		return complay;
	}
}
