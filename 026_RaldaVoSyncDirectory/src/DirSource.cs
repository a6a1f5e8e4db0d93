using System;

namespace RaldaVo.Sync.Directory
{
  /// <summary>
  /// Serialised by MakeDescription as "(type) location" and read back by Parse; the two must stay
  /// symmetric.
  /// </summary>
  public struct DirSource
  {
    /// <summary>Valid types of directory sync sources</summary>
    public enum TYPE
    {
      LOCAL_FOLDER   // Source is a directory on the local system
    };


    /// <summary>Source type (folder, MS Graph object, etc)</summary>
    public TYPE SourceType;

    /// <summary>Name (short name, label) of source</summary>
    public string Name;

    /// <summary>Location of source</summary>
    public string Location;

    /// <summary>Create a description </summary>
    public string MakeDescription()
    {
      // Example: LOCAL_FOLDER with location "D:\data" gives "(local folder) D:\data".
      return string.Format("({0}) {1}", GetSourceTypeString(SourceType), Location);
    }


    /// <summary>Get string representing the source type</summary>
    public static string GetSourceTypeString(TYPE eSourceType)
    {
      // Lower case with underscores turned into spaces; Parse matches against this exact form.
      return eSourceType.ToString().ToLowerInvariant().Replace('_', ' ');
    }


    /// <summary>Parse a description of a directory sync source</summary>
    static public DirSource Parse(string name, string description)
    {
      // An empty description throws IndexOutOfRangeException here rather than ArgumentException.
      if (description[0] != '(')
      {
        throw new ArgumentException("Invalid description!");
      }

      int startOfParamClose = description.IndexOf(')');
      if (startOfParamClose < 0)
      {
        throw new ArgumentException("Invalid description!");
      }

      // Text between the first parentheses; the location is everything after, trimmed, so it may
      // itself contain ")".
      string sourceTypeString = description.Substring(1, startOfParamClose - 1);
      string location = description.Substring(startOfParamClose + 1).Trim();

      foreach (TYPE possibleType in Enum.GetValues(typeof(TYPE)))
      {
        // Case-sensitive match, so "(Local Folder)" is rejected.
        if (sourceTypeString.Equals(GetSourceTypeString(possibleType)))
        {
          return new DirSource() { Name = name, SourceType = possibleType, Location = location };
        }
      }

      throw new ArgumentException("Invalid description!");
    }
  }
}
