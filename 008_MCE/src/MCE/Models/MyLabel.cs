/*
 * A WPF Label that holds one untyped UserInput1 value, stored and returned as given.
 */
using System.Windows;
using System.Windows.Controls;

namespace MCE.Models
{
    using MCE.Controllers;

    class MyLabel: Label
    {
        private object m_UserInput1;

        public object UserInput1 { get => m_UserInput1; set => m_UserInput1 = value; }
    }

}
