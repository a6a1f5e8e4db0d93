/*
 * Pairs a DirectoryInfo built from the given path with a separate caller-supplied translated name.
 */
using System;
using System.IO;

namespace PelneRix.CustomFileExplorer
{
  public class FolderInformation
  {
    public DirectoryInfo DirectoryInformation;
    public String TranslatedName;

    public FolderInformation(String directoryPath, String translatedName)
    {
      DirectoryInformation = new DirectoryInfo(directoryPath);
      TranslatedName = translatedName;
    }
  }
}
