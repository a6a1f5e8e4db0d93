/*
 * A WPF ComboBox that carries four untyped values, ZoneID, ShapeID, ShapeParent and Object. Each
 * one is stored and returned unchanged, with no type checks.
 */
using System.Windows;
using System.Windows.Controls;

namespace MCE.Models
{
    class MyComboBox :ComboBox
    {
        private object m_ZoneID;
        private object m_ShapeID;
        private object m_ShapeParent;
        private object m_Object;

        public object ZoneID { get => m_ZoneID; set => m_ZoneID = value; }
        public object ShapeParent { get => m_ShapeParent; set => m_ShapeParent = value; }
        public object ShapeID { get => m_ShapeID; set => m_ShapeID = value; }
        public object Object { get => m_Object; set => m_Object = value; }
    }
}
