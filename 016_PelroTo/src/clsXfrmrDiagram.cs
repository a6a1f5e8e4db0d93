using System;

namespace PelroTo
{
	/// <summary>
	/// Transformer diagram: the vector group of the command file and the relays that connect the
	/// instrument's voltage and current leads to a winding.
	///
	/// A winding is "pos-neg", e.g. H1-H2, X1-X0 (ANSI), 1U-1V, 2U-2N (IEC), A2-B2, a2-n (AUS).
	/// Terminals are leads 0 (neutral) to 3 of the high side (H, 1, upper case) or low side
	/// (X, Y, 2, 3, lower case).
	///
	/// Voltage relays (register 0x308, VRLY1-16): high side lead L: V+ = bit 2L, V- = bit 2L+1;
	/// low side lead L: V+ = bit 8+2(3-L), V- = bit 9+2(3-L). A voltage relay index selects one
	/// ordered lead pair: high side 0-11, low side 16-27 (high index + 16). Register 0x30A holds
	/// the other relays: 20K resistor (index 29), test lamp (index 30, 31 for old firmware),
	/// calibration inputs.
	/// Current relays (register 0x306): high side lead L: I+ = bit L, I- = bit 4+L; low side:
	/// I+ = bit 8+L, I- = bit 12+L.
	/// </summary>
	public class clsXfrmrDiagram
	{
		#region Constants

		public const ushort c_uNumRlyIndex = 40;
		public const ushort c_uLowSideRlyIndex = 16;
		public const ushort c_uRly20KIndex = 29;
		public const ushort c_uRlyTestLampIndex = 30;
		public const ushort c_uRly210_20KIndex = 34;

		private const ushort c_u30A20KResistor = 0x0001;
		private const ushort c_u30AZeroCalib = 0x0002;
		private const ushort c_u30AFullCalib = 0x0004;
		private const ushort c_u30AChannel4 = 0x0008;
		private const ushort c_u30ATestLamp = 0x0040;
		private const ushort c_u30ARemoteLamp = 0x0080;

		#endregion

		#region Data Members

		public ushort[] m_uVRly308 = new ushort[c_uNumRlyIndex];
		public ushort[] m_uVRly30A = new ushort[c_uNumRlyIndex];

		public string m_strVectorGroup = "";
		public string m_strAusHighSideNum = "";
		public string m_strAusLowSideNum = "";

		public bool m_bYNPrimary;
		public bool m_bYNSecondary;
		public bool m_bYNTertiary;

		#endregion

		#region Constructor

		public clsXfrmrDiagram()
		{
			ushort uHigh, uLow;

			for (ushort uLeadPos = 0; uLeadPos < 4; uLeadPos++)
			{
				for (ushort uLeadNeg = 0; uLeadNeg < 4; uLeadNeg++)
				{
					if (uLeadPos != uLeadNeg)
					{
						uHigh = uGet_pair_index(uLeadPos, uLeadNeg, false);
						m_uVRly308[uHigh] = (ushort)(uGet_VRly_bit(uLeadPos, false, true) | uGet_VRly_bit(uLeadNeg, false, false));

						uLow = uGet_pair_index(uLeadPos, uLeadNeg, true);
						m_uVRly308[uLow] = (ushort)(uGet_VRly_bit(uLeadPos, true, true) | uGet_VRly_bit(uLeadNeg, true, false));
					}
				}
			}

			m_uVRly30A[c_uRly20KIndex] = c_u30A20KResistor;
			m_uVRly30A[c_uRlyTestLampIndex] = c_u30ATestLamp;
			m_uVRly30A[c_uRlyTestLampIndex + 1] = c_u30ARemoteLamp;
			// the 210 has no H0 lead: its 20K resistor takes that relay
			m_uVRly308[c_uRly210_20KIndex] = uGet_VRly_bit(0, false, true);

			// calibration inputs: 28 (210), 32-33 (3XX), 35-38 (250, channels 1 and 4)
			m_uVRly30A[28] = c_u30AFullCalib;
			m_uVRly30A[32] = c_u30AZeroCalib;
			m_uVRly30A[33] = c_u30AFullCalib;
			m_uVRly30A[35] = c_u30AZeroCalib;
			m_uVRly30A[36] = c_u30AZeroCalib | c_u30AChannel4;
			m_uVRly30A[37] = c_u30AFullCalib;
			m_uVRly30A[38] = c_u30AFullCalib | c_u30AChannel4;
		}

		#endregion

		#region Vector Group

		/// <summary>
		/// Keeps the vector group and finds which windings are wye with neutral (YN/yn).
		/// E.g. YNyn0d1: primary and secondary YN; Dyn11: secondary; YNd1yn11: primary, tertiary.
		/// </summary>
		public void vParse_vector_group(string strVectorGroup)
		{
			string[] astrWindings = new string[3] { "", "", "" };
			int i = 0;

			m_strVectorGroup = strVectorGroup;
			m_bYNPrimary = false;
			m_bYNSecondary = false;
			m_bYNTertiary = false;

			if (bIs_auto_xfrmr(strVectorGroup))
			{
				// auto transformer windings share the neutral
				m_bYNPrimary = true;
				m_bYNSecondary = true;
			}
			else if (!bIs_single_phase(strVectorGroup))
			{
				// letters of each winding: the primary in upper case, then one lower case group
				// per winding, each ended by its clock number
				while (i < strVectorGroup.Length && char.IsUpper(strVectorGroup[i]))
				{
					astrWindings[0] += strVectorGroup[i++];
				}
				for (int iWinding = 1; iWinding < 3; iWinding++)
				{
					while (i < strVectorGroup.Length && char.IsLetter(strVectorGroup[i]))
					{
						astrWindings[iWinding] += strVectorGroup[i++];
					}
					while (i < strVectorGroup.Length && !char.IsLetter(strVectorGroup[i]))
					{
						i++;
					}
				}

				m_bYNPrimary = astrWindings[0].IndexOf('N') > 0;
				m_bYNSecondary = astrWindings[1].IndexOf('n') > 0;
				m_bYNTertiary = astrWindings[2].IndexOf('n') > 0;
			}
		}

		/// <summary>
		/// Auto transformer: 3P Autoyn0 or the IEC Ya0.
		/// </summary>
		public bool bIs_auto_xfrmr(string strVectorGroup)
		{
			return (strVectorGroup.IndexOf("Auto") >= 0) || strVectorGroup.StartsWith("Ya");
		}

		/// <summary>
		/// Single phase transformer: 1ph0 or 1ph6.
		/// </summary>
		public bool bIs_single_phase(string strVectorGroup)
		{
			return strVectorGroup.StartsWith("1ph");
		}

		#endregion

		#region Relays

		/// <summary>
		/// Current relays for a test of the H winding, the X winding or both in series (H neg
		/// jumpered to X pos; an auto transformer needs no jumper). bPos false reverses the current.
		/// </summary>
		public uint uiGet_IRelays(string strHWinding, string strXWinding, bool bPos)
		{
			string strIPos = "", strINeg = "", strTerm;

			if (strHWinding != "")
			{
				vSplit_winding(strHWinding, out strIPos, out strINeg);
			}
			if (strXWinding != "")
			{
				vSplit_winding(strXWinding, out strTerm, out strINeg);
				if (strIPos == "")
				{
					strIPos = strTerm;
				}
			}

			int iLeadPos = iGet_lead(strIPos, out bool bLowSidePos);
			int iLeadNeg = iGet_lead(strINeg, out bool bLowSideNeg);

			if (iLeadPos < 0 || iLeadNeg < 0)
			{
				return clsTestData.c_uiInvalidRelay;
			}

			if (!bPos)
			{
				int iLead = iLeadPos; iLeadPos = iLeadNeg; iLeadNeg = iLead;
				bool bLow = bLowSidePos; bLowSidePos = bLowSideNeg; bLowSideNeg = bLow;
			}

			return (uint)((1 << (iLeadPos + (bLowSidePos ? 8 : 0))) | (1 << (4 + iLeadNeg + (bLowSideNeg ? 8 : 0))));
		}

		/// <summary>
		/// Current relays of the 210, which wires its leads as the others.
		/// </summary>
		public uint uiGet_210_IRelays(bool bPos, string strHWinding, string strXWinding)
		{
			return uiGet_IRelays(strHWinding, strXWinding, bPos);
		}

		/// <summary>
		/// Voltage relay indexes for reading the winding with positive and with negative polarity;
		/// ushort.MaxValue for no winding.
		/// </summary>
		public void vGet_VRelay_index(string strWinding, out ushort uPosIndex, out ushort uNegIndex)
		{
			string strPos, strNeg;

			uPosIndex = clsTestData.c_uInvalidRelayIndex;
			uNegIndex = clsTestData.c_uInvalidRelayIndex;

			if (strWinding != null && strWinding != "")
			{
				vSplit_winding(strWinding, out strPos, out strNeg);

				int iLeadPos = iGet_lead(strPos, out bool bLowSide);
				int iLeadNeg = iGet_lead(strNeg, out bool bLowSideNeg);

				if (iLeadPos >= 0 && iLeadNeg >= 0 && iLeadPos != iLeadNeg && bLowSide == bLowSideNeg)
				{
					uPosIndex = uGet_pair_index((ushort)iLeadPos, (ushort)iLeadNeg, bLowSide);
					uNegIndex = uGet_pair_index((ushort)iLeadNeg, (ushort)iLeadPos, bLowSide);
				}
			}
		}

		/// <summary>
		/// Voltage relay indexes of the 210, which wires its leads as the others.
		/// </summary>
		public void vGet_210_VRelay_index(string strWinding, out ushort uPosIndex, out ushort uNegIndex)
		{
			vGet_VRelay_index(strWinding, out uPosIndex, out uNegIndex);
		}

		#endregion

		#region Private Methods

		private static void vSplit_winding(string strWinding, out string strPos, out string strNeg)
		{
			int iDash;

			strWinding = strWinding.Trim().TrimStart('>');
			iDash = strWinding.IndexOf('-');
			if (iDash > 0)
			{
				strPos = strWinding.Substring(0, iDash).Trim();
				strNeg = strWinding.Substring(iDash + 1).Trim();
			}
			else
			{
				strPos = strWinding;
				strNeg = "";
			}
		}

		/// <summary>
		/// Lead 0 (neutral) to 3 of a terminal name, -1 if it is none.
		/// </summary>
		private static int iGet_lead(string strTerm, out bool bLowSide)
		{
			int iLead = -1;

			bLowSide = false;
			if (strTerm.Length == 0)
			{
				return iLead;
			}

			char c = strTerm[0];
			string strRest = strTerm.Substring(1);

			if (c == 'H' || c == 'X' || c == 'Y')
			{
				// ANSI: H0-H3, X0-X3, Y0-Y3
				bLowSide = (c != 'H');
				if (strRest.Length == 1 && strRest[0] >= '0' && strRest[0] <= '3')
				{
					iLead = strRest[0] - '0';
				}
			}
			else if (c >= '1' && c <= '3')
			{
				// IEC: 1U 1V 1W 1N, 2U..., 3U...
				bLowSide = (c != '1');
				iLead = "NUVW".IndexOf(strRest.ToUpper());
			}
			else
			{
				// AUS: A2 B2 C2 N, a2 b2 c2 n
				bLowSide = char.IsLower(c);
				iLead = "NABC".IndexOf(char.ToUpper(c));
			}

			return iLead;
		}

		private static ushort uGet_VRly_bit(ushort uLead, bool bLowSide, bool bPos)
		{
			int iBit = bLowSide ? 8 + 2 * (3 - uLead) : 2 * uLead;

			return (ushort)(1 << (iBit + (bPos ? 0 : 1)));
		}

		private static ushort uGet_pair_index(ushort uLeadPos, ushort uLeadNeg, bool bLowSide)
		{
			int iIndex = uLeadPos * 3 + (uLeadNeg < uLeadPos ? uLeadNeg : uLeadNeg - 1);

			return (ushort)(iIndex + (bLowSide ? c_uLowSideRlyIndex : 0));
		}

		#endregion
	}
}
