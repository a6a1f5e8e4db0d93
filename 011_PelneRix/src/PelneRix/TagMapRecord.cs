/*
 * Holds one entry of a tag map: a default name, an alternate name, read/write flags, an optional
 * decimal count, an optional list of mapping strings and a current value stored as an object.
 * Every typed accessor (string, bool, int, double, object) reads and writes the same backing value
 * through _Value, which rounds doubles on read and sets m_bDirty only when a new value differs.
 * Records join a TagMapCollection during construction and can round-trip through a
 * separator-delimited line with ToString and Parse. Name picks the default or alternate name from
 * the static bUseAltTags, and conditional maps search the static s_tagMap for another record's
 * value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace PelneRix
{
  public class TagMapRecord
  {
    /// <summary>
    /// Static, so switching it changes the Name of every record at once.
    /// </summary>
    public static bool bUseAltTags = false;
    public TagMapParent m_Parent;
    public int? m_NumDecimals = null;
    public object m_Var;
    public bool m_bValue
    {
      get
      {
        // Case-sensitive: a stored "True" or "1" reads as false.
        if (m_sValue == "true")
        {
          return true;
        }
        return false;
      }
      set
      {
        m_sValue = value ? "true" : "false";
      }
    }
    public string m_MapToString
    {
      get => this.m_MapToStringList.ToCsvString("|");
      set => this.m_MapToStringList = value.Split('|').ToList();
    }
    public bool IsMapStringToString()
    {
      // Only the first entry is checked, so the first entry decides the map kind for the whole
      // list.
      return m_MapToStringList.Count > 0 && m_MapToStringList[0].Contains("=>");
    }

    public bool IsConditionalMap()
    {
      return m_MapToStringList.Count > 0 && m_MapToStringList[0].Contains("==");
    }

    /// <summary>
    /// Pairs look like "A=&gt;1|B=&gt;2": looking up "B" returns "2", and an unmatched key such as
    /// "C" also returns "2" because retVal keeps the last pair's right side.
    /// </summary>
    public string LookupStringToString(string str)
    {
      string retVal = "";
      foreach (string _map in m_MapToStringList)
      {
        string[] _map_pair = _map.Split(new string[] { "=>" }, StringSplitOptions.None);
        if (_map_pair[0] == str)
        {
          retVal = _map_pair[1];
          break;
        }
        retVal = _map_pair[1];
      }
      return retVal;
    }

    /// <summary>
    /// Mirrors LookupStringToString with the sides swapped: on no match it returns the left side of
    /// the last pair, and on an empty list it returns "".
    /// </summary>
    public string ReverseLookupStringToString(string str)
    {
      string retVal = "";
      foreach (string _map in m_MapToStringList)
      {
        string[] _map_pair = _map.Split(new string[] { "=>" }, StringSplitOptions.None);
        if (_map_pair[1] == str)
        {
          retVal = _map_pair[0];
          break;
        }
        retVal = _map_pair[0];
      }
      return retVal;
    }

    /// <summary>
    /// Replaces the text after the last underscore, so "Volt_3" with Sufix "7" becomes "Volt_7"; a
    /// name with no underscore, or one only at index 0, is left unchanged.
    /// </summary>
    public void Renum(string Sufix)
    {
      int idx = m_DefaultName.LastIndexOf('_');
      if (idx > 0)
      {
        m_DefaultName = m_DefaultName.Substring(0, idx + 1) + Sufix;
      }
      idx = m_AlternateName.LastIndexOf('_');
      if (idx > 0)
      {
        m_AlternateName = m_AlternateName.Substring(0, idx + 1) + Sufix;
      }
    }

    public bool m_NameplateData { get; set; }
    public List<string> m_MapToStringList = new List<string>();
    public bool m_WriteEmpty { get; set; } = true;
    public bool m_ReadEmpty { get; set; } = true;
    public bool m_ReadEnabled { get; set; } = true;
    public bool m_WriteEnabled { get; set; } = true;
    public string m_Unit = "";
    public bool m_bEmptyEqualsReset = true;
    public string m_ResetValue = "";

    public void Clear()
    {
      // Goes through the m_sValue setter, so the record is marked dirty only if the reset value
      // differs from the current one.
      m_sValue = m_ResetValue;
    }


    /// <summary>
    /// Field order: default, alternate, five X/0 flags, an empty field, decimals, map, then a
    /// trailing ';'; Parse reads the same positions.
    /// </summary>
    public string ToString(string seperator = ",")
    {
      string retVal = "";

      retVal +=
        $"{m_DefaultName}{seperator}" +
        $"{m_AlternateName}{seperator}" +
        $"{(m_NameplateData ? "X" : "0")}{seperator}" +
        $"{(m_ReadEnabled ? "X" : "0")}{seperator}" +
        $"{(m_ReadEmpty ? "X" : "0")}{seperator}" +
        $"{(m_WriteEnabled ? "X" : "0")}{seperator}" +
        $"{(m_WriteEmpty ? "X" : "0")}{seperator}" +
        $"{seperator}" + m_NumDecimals +
        $"{seperator}" + m_MapToString +
        $";";
      return retVal;
    }

    public void Parse(string Line, char seperator = ',')
    {
      // Field 0, the default name, is skipped, so parsing only updates a record that already has
      // its name.
      string[] items = Line.Split(seperator);
      if (items.Length >= 2)
      {
        int ndx = 1;
        m_AlternateName = items[ndx++];
        // Lines with fewer than seven fields leave the flags as they were.
        if (items.Length >= 7)
        {
          m_NameplateData = items[ndx++] == "X" ? true : false;
          m_ReadEnabled = items[ndx++] == "X" ? true : false;
          m_ReadEmpty = items[ndx++] == "X" ? true : false;
          m_WriteEnabled = items[ndx++] == "X" ? true : false;
          m_WriteEmpty = items[ndx++] == "X" ? true : false;
        }

        m_NumDecimals = null;
        if (items.Length >= 9)
        {
          ndx++; // ToString writes an empty field before the number of decimals
          m_NumDecimalsStr = items[ndx++];
        }

        // The map list is always reset, so a line without a map field clears any earlier mapping.
        m_MapToStringList = new List<string>();
        if (items.Length >= 10)
        {
          string _Map = items[ndx++];
          if (!string.IsNullOrWhiteSpace(_Map))
            m_MapToString = _Map;
        }
      }
    }

    // take the apart the conditional tag search through the tag map to find the value of m_Default Name and return m_DefaultName if it is true otherwise m_AlternateName
    public string GetConditionalTag()
    {
      // For "Mode==1?NameA:NameB" the record named "Mode" is looked up, and NameA is returned if
      // its m_sValue is "1", otherwise NameB.
      string RtnVal = m_AlternateName; //Return the alternate name by default used in the event that we can't parse

      try
      {
        //Split the ? and : into a list of parts
        string[] parts = m_MapToStringList[0].Split(new string[] { "==" }, StringSplitOptions.None);

        string ConditionalTag = parts[0]; //Tag we'll be searching for in the tag map
        parts = parts[1].Split('?');
        string ConditionalValue = parts[0]; //Value that the ConditionalTag must equal to pick the default string as the name rather than the alternate name


        parts = parts[1].Split(':'); //Split on the : character to get the booleans in the 2 String Names.

        // When s_tagMap is unset, no record matches, or the format lacks a part, the exception is
        // swallowed by the catch and the alternate name is returned.
        if (s_tagMap.FirstOrDefault(objTag => objTag.m_DefaultName == ConditionalTag).m_sValue == ConditionalValue)
        {
          RtnVal = parts[0]; //True Name
        }
        else
        {
          RtnVal = parts[1]; //False Name
        }
      }
      catch { };

      return RtnVal;
    }

    public string Name
    {
      get
      {
        bool bUseAltNames = false;
        // An empty alternate name falls back to the default name even when alternate tags are on.
        if (bUseAltTags && m_AlternateName != "")
        {
          bUseAltNames = true;
        }

        string nameRoot = bUseAltNames ? m_AlternateName : m_DefaultName;

        //Conditional map name is according to a section of meggers special meta datat
        //Since there is no way to make that work we simply search for the other value
        //and pick the right one.
        if (bUseAltNames && IsConditionalMap())
        {
          nameRoot = GetConditionalTag();
        }

        if (m_Parent != null)
        {
          // The parent suffix is added after the conditional choice, so it also applies to
          // conditional names.
          nameRoot += m_Parent.m_Suffix;
        }

        return nameRoot;
      }
    }

    public string m_NumDecimalsStr
    {
      get
      {
        string strRtn = m_NumDecimals?.ToString() ?? "";
        return strRtn;
      }
      set
      {
        if (value == "")
        {
          m_NumDecimals = null;
        }
        else
        {
          m_NumDecimals = value.IntTryParse();
        }
      }
    }


    /// <summary>
    /// Uses Description as both the description and the default name, with an empty alternate name.
    /// </summary>
    public TagMapRecord(string Description, TagMapCollection Map, bool isNameplate = false, bool WriteEmpty = true, TagMapParent parent = null)
      : this(Description, Description, "", Map, isNameplate, parent)
    {
      // Runs after the chained constructor, so this argument overrides the false that constructor
      // sets for nameplate records.
      this.m_WriteEmpty = WriteEmpty;
    }

    public bool m_bDirty = true;
    private object __Value = "";
    public TagMapRecord(string Description, string defaultName, string alternate, TagMapCollection Map, bool isNameplate = false, TagMapParent parent = null)
    {
      m_NameplateData = isNameplate;
      m_Description = Description;
      m_DefaultName = defaultName;
      m_AlternateName = alternate;
      m_Parent = parent;
      if (m_Parent != null && Map != null)
      {
        // A record with a parent takes the alternate name of a record with the same default name
        // already in Map.
        TagMapRecord Existing = Map.FindTag(m_DefaultName, true);
        if (Existing != null)
          m_AlternateName = Existing.m_AlternateName;
      }

      if (Map != null)
      {
        Map.Add(this);
      }

      if (isNameplate)
      {
        this.m_WriteEmpty = false;
      }

      // An empty default name becomes the description without spaces, "Rated Voltage" giving
      // "RatedVoltage"; this runs after Map.Add, so the record is already in the collection.
      if (defaultName == "")
      {
        defaultName = Description.Replace(" ", "");
      }

      m_DefaultName = defaultName;
      if (Description == "")
      {
        Description = defaultName;
        m_Description = Description;
      }
    }
    public void Set(string Description, string Default, string Alternate)
    {
      m_Description = Description;
      m_DefaultName = Default;
      m_AlternateName = Alternate;
    }
    private object _Value
    {
      get
      {
        //round double values with the required number of decimals.
        if (__Value is double && m_NumDecimals.HasValue)
        {
          return ((double)__Value).TrimToNumDecimals(m_NumDecimals.Value);
        }
        return __Value;
      }
      set
      {
        // Comparing before storing keeps m_bDirty unchanged when the same value is written again.
        if (false == IsEqual(value))
        {
          __Value = value;
          m_bDirty = true;
        }
      }
    }

    public object Value { get { return _Value; } set { _Value = value; } }

    /// <summary>
    /// Values count as equal only when both share the exact type double, string or int; int 5
    /// against string "5" is unequal, so writing it stores and marks dirty.
    /// </summary>
    public bool IsEqual(object OtherValue)
    {
      bool bEqual = false;
      var type1 = _Value.GetType();
      var type2 = OtherValue.GetType();
      if (type1 == type2)
      {
        if (type1.Equals(typeof(double)))
        {
          bEqual = ((double)_Value == ((double)OtherValue));
        }
        else if (type1.Equals(typeof(string)))
        {
          bEqual = ((string)_Value == ((string)OtherValue));
        }
        else if (type1.Equals(typeof(int)))
        {
          bEqual = ((int)_Value == ((int)OtherValue));
        }
      }

      return bEqual;
    }


    public string m_Description { get; set; }
    public string m_DefaultName { get; set; }
    public string m_AlternateName { get; set; }
    public string m_sValue
    {
      get
      {
        string retVal = "";
        if (_Value is double)
        {
          // Doubles skip the reset-value substitution that applies to blank strings below.
          retVal = ((double)_Value).ToString();
        }
        else
        {
          retVal = (Convert.ToString(_Value));
          if (m_ResetValue != "" && m_bEmptyEqualsReset && retVal.IsNullOrWhiteSpace())
          {
            retVal = m_ResetValue;
          }
        }
        return retVal;
      }
      set
      {
        _Value = value;
      }
    }


    public object m_oValue
    {
      get
      {
        return _Value;
      }
      set
      {
        _Value = value;
      }
    }

    public int m_iValue
    {
      get
      {
        int ret = 0;
        try
        {
          // Blank strings give the reset value parsed with atoi when substitution is on, and
          // unparsable strings give 0.
          if (_Value.GetType().Equals(typeof(string)))
          {
            if (!((string)_Value).IsNullOrWhiteSpace())
            {
              int.TryParse((string)_Value, out ret);
            }
            else if (m_ResetValue != "" && m_bEmptyEqualsReset)
            {
              ret = m_ResetValue.atoi();
            }
          }
          else
          {
            // Convert.ToInt32 rounds doubles to the nearest even integer, so 2.5 becomes 2;
            // conversion failures are caught and give 0.
            ret = Convert.ToInt32(_Value);
          }
        }
        catch { }
        return ret;
      }
      set
      {
        _Value = value;
      }
    }

    public double m_dValue
    {
      get
      {
        double ret = 0.0;
        try
        {
          if (_Value.GetType().Equals(typeof(string)))
          {
            // Unlike m_iValue, an empty string gives 0.0 here and never the reset value.
            if ((string)_Value != "")
            {
              double.TryParse((string)_Value, out ret);
            }
          }
          else
          {
            ret = Convert.ToDouble(_Value);
          }
        }
        catch { }
        return ret;
      }
      set
      {
        _Value = value;
      }
    }

    /// <summary>
    /// Shared by all records; GetConditionalTag searches it by default name.
    /// </summary>
    public static ObservableCollection<TagMapRecord> s_tagMap;
  }
}
