using System.Windows.Forms;

namespace PelroTo
{
    /// <summary>
    /// Version of the program that shows the form.
    /// </summary>
    public class clsProgramInfo
    {
        private Form m_frm;

        public clsProgramInfo(Form frm)
        {
            m_frm = frm;
        }

        public string strVersion()
        {
            return m_frm.ProductVersion;
        }
    }
}
