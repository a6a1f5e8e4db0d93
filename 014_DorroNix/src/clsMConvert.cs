/************************************************************************
 *
 * FILE NAME:   clsMConvert.cs
 *
 * DESCRIPTION: This class defines public, static conversion methods
 * 
 * 
 *
 ***********************************************************************/

using System;
using System.Globalization;       // used for number formatting

namespace DorroNix
{
  /// <summary>
  /// Static helpers turn text from files or devices into numbers and back, reporting trouble
  /// through shared static fields instead of throwing. Most public converters first clear s_bError
  /// and s_eError, catch any parse exception, set s_bError and keep the exception text in
  /// s_strErrMsg, so a caller must read those fields right after a call, before the next conversion
  /// resets them. The integer parsers keep only a leading run of accepted characters and ignore the
  /// rest. The two unsafe methods copy a float's four bytes to and from an integer, so calibration
  /// constants can travel as decimal integer strings.
  /// </summary>
  public class clsMConvert
  {
    /// <summary>
    /// An empty string returns 0 with no error; otherwise parsing follows the current culture, so
    /// the decimal separator depends on the machine's settings.
    /// </summary>
    public static float fConvert_to_single(string strIn)
    {
      float fRtn = 0.0F;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        try { fRtn = Convert.ToSingle(strIn); }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
        }
      }
      return (fRtn);
    }

    /// <summary>
    /// Parses with en-US formatting, so "1.5" reads as 1.5 whatever the system culture; the format
    /// is built on first use and cached in s_nfiUS.
    /// </summary>
    public static float fConvert_to_single_US(string strIn)
    {
      float fRtn = 0.0F;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        try 
        {
          if (s_nfiUS == null)
          {
            CultureInfo ciUS = new CultureInfo("en-US");
            s_nfiUS = ciUS.NumberFormat;
          }  
          fRtn = Convert.ToSingle(strIn,s_nfiUS); 
        }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
        }
      }
      return (fRtn);
    }

    public static double dConvert_to_double(string strIn)
    {
      double dRtn = 0.0;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        try { dRtn = Convert.ToDouble(strIn); }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
        }
      }
      return (dRtn);
    }

    /// <summary>
    /// Unlike the float version, this builds a new en-US format on every call and overwrites
    /// s_nfiUS with it.
    /// </summary>
    public static double dConvert_to_double_US(string strIn)
    {
      double dRtn = 0.0;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        try 
        {
          CultureInfo ciUS = new CultureInfo("en-US");
          s_nfiUS = ciUS.NumberFormat;
          dRtn = Convert.ToDouble(strIn,s_nfiUS); 
        }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
        }
      }
      return (dRtn);
    }

    /// <summary>
    /// Keeps a sign and digits up to the first other character, so "-12abc" gives -12 and "5+3"
    /// gives 5. Input with no usable leading digits, such as "abc", leaves an empty string that
    /// Convert.ToInt32 rejects, so the call returns Int32.MaxValue with s_bError set; an
    /// overflowing value does the same.
    /// </summary>
    public static int iConvert_to_int(string strIn)
    {
      string strAllowed = "";
      int iRtn = Int32.MaxValue;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        foreach (char c in strIn)
        {
          if ((c == '-') || (c == '+'))
          {
            // A sign is accepted only as the very first kept character; a later sign ends the
            // scan.
            if (strAllowed == "")   // don't accept things like 5+3
            {
              strAllowed += c;
            }
            else break;
          }
          else if (Char.IsDigit(c))
          {
            strAllowed += c;
          }
          else break;
        }
        try { iRtn = Convert.ToInt32(strAllowed); }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
        }
      }
      else
      {
        // Empty input is read as 0 without an error, unlike input that fails to parse.
        iRtn = 0;
      }
      return (iRtn);
    }

    /// <summary>
    /// No sign is accepted, so "-5" keeps nothing and returns UInt32.MaxValue with s_bError set.
    /// </summary>
    public static UInt32 uiConvert_to_uint(string strIn)
    {
      string strAllowed = "";
      UInt32 iRtn = UInt32.MaxValue;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        foreach (char c in strIn)
        {
          if (Char.IsDigit(c))
          {
            strAllowed += c;
          }
          else break;
        }
        try { iRtn = Convert.ToUInt32(strAllowed); }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
        }
      }
      else
      {
        iRtn = 0;
      }
      return (iRtn);
    }

    /// <summary>
    /// Same scan as uiConvert_to_uint; "70000" overflows UInt16, so the result stays
    /// UInt16.MaxValue with s_bError set.
    /// </summary>
    public static UInt16 uConvert_to_ushort(string strIn)
    {
      string strAllowed = "";
      UInt16 uRtn = UInt16.MaxValue;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        foreach (char c in strIn)
        {
          if (Char.IsDigit(c))
          {
            strAllowed += c;
          }
          else break;
        }
        try { uRtn = Convert.ToUInt16(strAllowed); }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
        }
      }
      else
      {
        uRtn = 0;
      }
      return (uRtn);
    }

    /// <summary>
    /// Spaces anywhere and an 'x' before the first nonzero digit are skipped, so "0x00FF" reduces
    /// to "FF" and gives 255. An all-zero input such as "0x0000" keeps nothing, and uConvert_to_hex
    /// turns the empty string into 0 with no error.
    /// </summary>
    public static UInt16 uConvert_to_ushort_hex(string strIn)
    {
      string strAllowed = "";
      UInt16 uRtn = UInt16.MaxValue;
      UInt16 uNonZero = 0;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        foreach (char c in strIn)
        {
          if (bIs_Hex_char(c))
          {
            // Leading zeros are dropped so they do not use up the four-digit limit in
            // uConvert_to_hex: "00001234" gives 0x1234, while "12345" gives 0x1234 because the
            // fifth digit is ignored.
            if ((c != '0') || (uNonZero != 0))
            {
              strAllowed += c;
              if (c != '0') uNonZero++;
            }
          }
          else if (((Char.ToLower(c) == 'x') && (uNonZero == 0)) || (c == ' ')) continue;
          else break;
        }
        try { uRtn = uConvert_to_hex(strAllowed); }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
        }
      }
      else
      {
        uRtn = 0;
      }
      return (uRtn);
    }

    /// <summary>
    /// Each character is one bit, most significant first; only '1' sets a bit and any other
    /// character counts as 0, so "101" gives 5 and "1x1" also gives 5.
    /// </summary>
    public static UInt16 uConvert_to_binary(string strIn)
    {
      UInt16 uRtn = 0;
      s_bError = false;
      s_eError = eError.ERR_NONE;
      if (strIn != "")
      {
        int iBit = strIn.Length - 1;
        foreach (char c in strIn)
        {
          if (c == '1') uRtn |= (UInt16)(1 << iBit);
          iBit--;
        }
      }
      return (uRtn);
    }

    /// <summary>
    /// Matches "true" or "false" ignoring case; anything else returns false with s_bError set, but
    /// s_strErrMsg is left unchanged.
    /// </summary>
    public static bool bConvert_to_bool(string strIn)
    {
      s_bError = false;
      s_eError = eError.ERR_NONE;
      bool bRtn = false;
      if (strIn != "")
      {
        string strToLower = strIn.ToLower();
        if (strToLower == "true") bRtn = true;
        else if (strToLower == "false") bRtn = false;
        else
        {
          bRtn = false;
          s_bError = true;
        }
      }
      else
      {
        bRtn = false;
      }
      return (bRtn);
    }

    /// <summary>
    /// Shifts in four bits per character for at most four characters: "1A" gives 0x1, then 0x1A =
    /// 26. The error fields are not touched here.
    /// </summary>
    public static UInt16 uConvert_to_hex(string strValue)
    {
      UInt16 uReturn = 0;

      for (int i = 0; ((i < strValue.Length) && (i < 4)); i++)
      {
        UInt16 uLowByte = bytAsc_to_hex(strValue[i]);   // Convert 1 hex digit 
        uReturn <<= 4;
        uReturn += uLowByte;
      }

      return (uReturn);
    }

    /// <summary>
    /// Non-hex characters map to 0 rather than failing.
    /// </summary>
    private static byte bytAsc_to_hex(char cHex)
    {
      byte byHex;

      if ((cHex >= '0') && (cHex <= '9'))
      {
        byHex = (byte)(cHex - '0');
      }
      else if ((cHex >= 'A') && (cHex <= 'F'))
      {
        byHex = (byte)(10 + (cHex - 'A'));
      }
      else if ((cHex >= 'a') && (cHex <= 'f'))
      {
        byHex = (byte)(10 + (cHex - 'a'));
      }
      else byHex = 0;

      return byHex;
    }

    private static bool bIs_Hex_char(char cHex)
    {
      bool bRtn;

      if (((cHex >= '0') && (cHex <= '9'))
        || ((cHex >= 'A') && (cHex <= 'F'))
        || ((cHex >= 'a') && (cHex <= 'f')))
      {
        bRtn = true;
      }
      else bRtn = false;

      return bRtn;
    }

    /*                         Cal Const MUST be preceeded with a dash ('-')
     * This prevents problems due to any formatting of 4 bytes as a 32-bit float,
     * since you then would convert the 32-bit unsigned int to a string and interpret
     * the data as a 32-bit float, thus negating the conversion. If you put the
     * dash in the front, then the gets stripped out by the method and the actual
     * value is returned (originally Int32.Parse was used, but it does not
     * care about the difference).
     */
    public static unsafe float fConvert_long_to_float_bytes(string strValue)
    {
      // The input is the decimal form of a 32-bit pattern. "-1" marks an unset EEPROM value: it
      // returns 0 with ERR_EEPROM_UNINITIALIZED while s_bError stays false.
      s_bError = false;
      s_eError = eError.ERR_NONE;
      Int32 index;

      if (strValue != "")
      {
        try
        {
          if (strValue.Trim() == "-1")
          {
            s_eError = eError.ERR_EEPROM_UNINITIALIZED;
            return (0.0F);
          }
          else
          {
            // Everything up to and including the first dash is dropped, so "-1065353216" becomes
            // 1065353216 (0x3F800000).
            if ((index = strValue.IndexOf('-')) >= 0)
            {
              strValue = strValue.Substring(index+1);
            }
            UInt32 Convert32Bytes = Convert.ToUInt32(strValue);
            Single fConst;

            // The bytes are copied in memory order, so the float keeps the integer's exact bit
            // pattern: 0x3F800000 comes back as 1.0.
            byte* pConst = (byte*)&fConst;
            byte* ptr32 = (byte*)&Convert32Bytes;
            *pConst = *ptr32;
            *(pConst + 1) = *(ptr32 + 1);
            *(pConst+ 2) = *(ptr32 + 2);
            *(pConst + 3) = *(ptr32 + 3);
            return (fConst);
          }
        }
        catch (Exception exc)
        {
          s_bError = true;
          s_strErrMsg = exc.Message;
          Single NoConst = 0.0F;
          // strValue may already have lost its dash here, so this checks what is left to choose
          // between the uninitialized and the byte-read error codes.
          if (strValue.IndexOf("-1")>= 0)
            s_eError = eError.ERR_EEPROM_UNINITIALIZED;
          else
            s_eError = eError.ERR_EEPROM_BYTE_READ;
          return (NoConst);
        }
      }
      return (0.0F);
    }

    /// <summary>
    /// The reverse of fConvert_long_to_float_bytes: the float's four bytes are copied in memory
    /// order into the first four bytes of the returned value.
    /// </summary>
    public static unsafe Int64 lConvert_float_to_long_bytes(float fValue)
    {
      s_bError = false;
      s_eError = eError.ERR_NONE;
      Int64 Convert32Bytes;

      byte* fptr = (byte*)&fValue;
      byte* ptr32 = (byte*)&Convert32Bytes;
      *ptr32 = *fptr;
      *(ptr32 + 1) = *(fptr + 1);
      *(ptr32 + 2) = *(fptr + 2);
      *(ptr32 + 3) = *(fptr + 3);

      return (Convert32Bytes);
    }

    /// <summary>
    /// True after a failed parse; most converters reset it at the start of the call.
    /// </summary>
    public static bool s_bError = false;
    /// <summary>
    /// Never cleared, so it can still hold the message from an earlier failure.
    /// </summary>
    public static string s_strErrMsg = "";
    public static eError s_eError = eError.ERR_NONE;
    /// <summary>
    /// Shared by both en-US converters and filled on first use.
    /// </summary>
    public static NumberFormatInfo s_nfiUS = null;
  } // End class
} // End Namespace
