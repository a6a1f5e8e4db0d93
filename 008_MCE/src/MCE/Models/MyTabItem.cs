/*
 * A WPF TabItem that holds an untyped ZoneID, stored as given.
 */
using System.Windows;
using System.Windows.Controls;

namespace MCE.Models
{
    class MyTabItem: TabItem
    {
        private object m_ZoneID;

        public object ZoneID { get => m_ZoneID; set => m_ZoneID = value; }
    }
}
