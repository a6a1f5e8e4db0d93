using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PelneRix.CustomFileExplorer
{
  public class LocalTextFileInfo
  {

    public FileInfo FileInformation;
    public String Header;
    public Byte HeaderCount;    // is 1 or more depending on whether sep='x' is in first line
    int _NumberOfLines;
    public int NumberOfLines
    {
      get
      {
        if ( _CountTask != null )
          _CountTask.Wait();
        lock( _CountLock )
        {
          return _NumberOfLines;
        }
      }
    }

    StreamReader file;
    public char SepIs = ',';

    Object _CountLock = new Object();
    Task _CountTask;

    #region PUBLIC_METHODS
    public LocalTextFileInfo(FileInfo fileInfo)
    {
      FileInformation = fileInfo;
      file = new StreamReader(fileInfo.FullName);
      var firstLine = file.ReadLine();
      if (String.IsNullOrEmpty(firstLine))
      {
        file.Dispose();
        var warn = new YesAnNoDialogue( null, "File is empty.", "Ok",
          "", true, false );
        warn.ShowDialog();
        return;
      }

      if ( firstLine.Contains("sep=") )        // 'sep=,' -- this is an Excel convention
      {
        SepIs = firstLine[firstLine.Length-1];
        Header = file.ReadLine();
        HeaderCount = 2;
      }
      else
      {
        Header = firstLine;
        HeaderCount = 1;
      }
      

      _CountTask = System.Threading.Tasks.Task.Run( () =>
      {
        GetLineQtyOfFile();
      } );
    }

    #endregion PUBLIC_METHODS

    // this could take several seconds on a large file, so push it to a background thread.
    // _CountTask keeps callers of NumberOfLines waiting until the count is taken.
    void GetLineQtyOfFile()
    {
      int count = HeaderCount;

      lock (_CountLock)
      {
        while ( !file.EndOfStream )
        {
          file.ReadLine();
          count++;
        }
        _NumberOfLines = count;
      }


      if ( file != null )
        file.Dispose();
    }


  }
}
