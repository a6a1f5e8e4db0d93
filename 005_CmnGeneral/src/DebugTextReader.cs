/*
 * Wraps another TextReader and forwards every call to it, writing each character or block returned
 * by Read and ReadBlock to the debug log, while Peek is forwarded without logging.
 */
using System.Reflection;
using System.IO;
using log4net;

namespace CmnGeneral
{
	public class DebugTextReader : TextReader
	{
		protected TextReader m_Reader;

		/// <summary>
		/// AutoClose starts as true, so disposing the wrapper also closes the inner reader; set it
		/// to false to keep the inner reader open.
		/// </summary>
		public bool AutoClose { get; set;  }

		public DebugTextReader( TextReader reader )
		{
			m_Reader = reader;
			AutoClose = true;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && AutoClose )
				m_Reader.Close();
				
			base.Dispose(disposing);
		}

		public override int Peek()
		{
			return m_Reader.Peek();
		}

		public override int Read()
		{
			int retVal = m_Reader.Read();
			log.DebugFormat( "Read a single character ({0})", retVal );
			return retVal;
		}

		public override int Read( char[] buffer, int index, int count )
		{
			int retVal = m_Reader.Read( buffer, index, count ); 
			// retVal is the count actually read, so the logged text covers only the filled
			// characters; at end of input it is 0 and an empty string is logged.
			log.DebugFormat( "Read {0} characters: \"{1}\"", retVal, new string( buffer, index, retVal )  );
			return retVal;
		}

		public override int ReadBlock( char[] buffer, int index, int count )
		{
			int retVal = m_Reader.ReadBlock( buffer, index, count ); 
			log.DebugFormat( "Read {0} characters: \"{1}\"", retVal, new string( buffer, index, retVal )  );
			return retVal;
		}

		static readonly ILog log = LogManager.GetLogger( MethodInfo.GetCurrentMethod().DeclaringType );
	}
}
