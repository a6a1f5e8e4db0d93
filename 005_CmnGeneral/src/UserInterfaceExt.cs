/*
 * Shows the wait cursor for the lifetime of a WaitCursor object: the constructor saves the current
 * cursor and switches, and Dispose restores it.
 */
using System.Windows.Forms;

namespace CmnGeneral
{
    public static class UserInterfaceExt
    {
        #region WaitCursor
        public class WaitCursor : System.IDisposable
        {
            protected Cursor m_PreviousCursor;

            public WaitCursor()
            {
                m_PreviousCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
            }

            public void Dispose()
            {
                // Restores whatever cursor was current at construction, not necessarily the
                // default one.
                Cursor.Current = m_PreviousCursor;
            }
        }
        #endregion
    }
}
