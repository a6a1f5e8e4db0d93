/*
 * Holds the lookup tables and converters that link XAML-bound controls to the tag map of a
 * DynamicXamlControl. ReverseTransValues splits a comma-separated list into ReverseTrans entries
 * and maps one string form to the other, and the static dxc class keeps the field-type and
 * justification tables. MultiPrilelixTableConverter reads a tag's value for display and, while
 * doing so, attaches the bound Label or TextBox to the control's click or lost-focus handler.
 * TagMapAccessor offers COM-visible get and set calls on the shared static tag map, and
 * PrilelixTable is an observable list of field definitions with a row spacing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PelneRix
{
    /// <summary>
    /// Convert in and out of xaml string and types
    /// </summary>
    public class ReverseTransValues
    {
        /// <summary>
        /// target list
        /// </summary>
        public List<ReverseTrans> transValues = new List<ReverseTrans>();
        /// <summary>
        /// Each comma-separated piece becomes one ReverseTrans, in input order, so
        /// "Left,Center,Right" gives three entries; nothing is trimmed, so a space after a comma
        /// stays part of its piece.
        /// </summary>
        public ReverseTransValues(string Init)
        {
            foreach (string s in Init.Split(','))
                this.transValues.Add(new ReverseTrans(s));
        }
        public List<string> TransList
        {
            // Projects the m_Trans side of every entry and keeps the list order.
            get { return transValues.Select(ft => ft.m_Trans).ToList(); }
        }
        /// <summary>
        /// Returns the m_NoTrans of the first entry whose m_Trans equals TransType exactly, which
        /// is case-sensitive; an unmatched value falls back to the first entry in the list.
        /// </summary>
        public string Lookup(string TransType)
        {
            var r = transValues.FirstOrDefault(ft => ft.m_Trans == TransType);
            if (r == null)
                r = transValues.First();
            return r.m_NoTrans;
        }
    }

    /// <summary>
    /// type conversion tables
    /// </summary>
    public static class dxc
    {
        public static ReverseTransValues FieldTypeValues = new ReverseTransValues("LABEL,NUMBER,TEXT,PICKER,COMBO,CHECKBOX,BLANK,DIVIDER");
        public static ReverseTransValues JustificationValues = new ReverseTransValues("Left,Center,Right");
    }
    public class MultiPrilelixTableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string RetVal;
            TagMapRecord ret;
            RetVal = "";
            ret = null;
            // The converter expects values[1] to be the bound control and values[2] the
            // DynamicXamlControl, with the tag passed as the converter parameter; anything else
            // yields an empty string.
            if (values.Length > 2 && (values[2] is DynamicXamlControl))
            {
                // This local shadows the static dxc table class for the rest of the block.
                DynamicXamlControl dxc;
                string s;
                dxc = values[2] as DynamicXamlControl;
                s = parameter as string;
                if (s != "")
                {
                    ret = dxc.FindTagMapRecordByTag(s);
                    if (ret != null)
                    {
                        RetVal = ret.m_sValue;
                        PrilelixTableDef FoundField = dxc.FindFieldByTag(s);
                        if (values[1] is System.Windows.Controls.Label)
                        {
                            System.Windows.Controls.Label l = values[1] as System.Windows.Controls.Label;
                            // Removing the handler before adding it keeps a single subscription,
                            // even though the converter runs again on every binding update.
                            l.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(dxc.OnDynamicPicker_Click);
                            l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(dxc.OnDynamicPicker_Click);
                            l.Tag = s;
                            // For checkbox fields a stored "1" is shown as "X", and any other
                            // value is shown as empty text.
                            if (FoundField.IsCheckBox())
                                RetVal = (ret.m_sValue == "1" ? "X" : "");
                        }
                        if (values[1] is System.Windows.Controls.TextBox)
                        {
                            System.Windows.Controls.TextBox l = values[1] as System.Windows.Controls.TextBox;
                            l.LostFocus -= new RoutedEventHandler(dxc.TextBox_LostFocus);
                            l.LostFocus += new RoutedEventHandler(dxc.TextBox_LostFocus);
                            l.Tag = s;
                        }
                    }
                }
            }
            return RetVal;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hands the edited value back unchanged, once for each of the three bindings.
            object[] result = { value, value, value };
            return result;
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class TagMapAccessor
    {
        /// <summary>
        /// If FindTag finds the tag in the shared static map, its record is updated in place;
        /// otherwise a new record is built with that map, given the value and the tag as its
        /// default name.
        /// </summary>
        public void SetVar( string tag, object value)
        {
            TagMapRecord tm = DynamicXamlControl.s_LocalTagMap.FindTag(tag, false);
            if (tm != null)
            {
                tm.Value = value;
                return;
            }
            TagMapRecord tn = new TagMapRecord("", tag, "", DynamicXamlControl.s_LocalTagMap, false, null);
            tn.Value = value;
            tn.m_DefaultName = tag;

        }

        /// <summary>
        /// Returns null both when the tag is missing and when its value is null, so callers cannot
        /// tell the two cases apart.
        /// </summary>
        public object GetVar(string tag)
        {
            TagMapRecord tm = DynamicXamlControl.s_LocalTagMap.FindTag(tag, false);
            if( tm != null)
            {
                return tm.Value;
            }
            return null;
        }
    }

    /// <summary>
    /// Field definitions kept as an observable list, so bound views follow adds and removes;
    /// RowSpacing is a plain field and raises no change notice.
    /// </summary>
    public class PrilelixTable : ObservableCollection<PrilelixTableDef>
    { 
        public int RowSpacing;
        public PrilelixTable()
        { }

    }

}
