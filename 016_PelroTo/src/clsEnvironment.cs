using System.Windows.Forms;

namespace PelroTo
{
    /// <summary>
    /// Window handling shared by the forms.
    /// </summary>
    public class clsEnvironment
    {
        /// <summary>
        /// Puts the form of ctrl on top of all windows and activates it.
        /// </summary>
        public void vForce_topmost(Control ctrl)
        {
            Form frm = ctrl as Form ?? ctrl.FindForm();

            if (frm != null)
            {
                frm.TopMost = true;
                frm.BringToFront();
                frm.Activate();
            }
        }
    }
}
