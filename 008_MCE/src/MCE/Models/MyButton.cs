/*
 * A WPF Button that carries three untyped values, ZoneID, ShapeID and ShapeParent, which it stores
 * and returns unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace MCE.Models
{
    class MyButton : Button
    {
        private object m_ZoneID;
        private object m_ShapeID;
        private object m_ShapeParent;

        public object ZoneID { get => m_ZoneID; set => m_ZoneID = value; }
        public object ShapeParent { get => m_ShapeParent; set => m_ShapeParent = value; }
        public object ShapeID { get => m_ShapeID; set => m_ShapeID = value; }
    }
}
