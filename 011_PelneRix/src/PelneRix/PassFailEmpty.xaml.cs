/*
 * Shows a single test result as a green check for PASS, a red cross for FAIL, or neither on a
 * light gray background for EMPTY. The Pfe dependency property's change callback copies each new
 * value into _pfe, which the Pfe getter returns, and then raises PropertyChanged. The XAML
 * bindings then re-read PassVisible, FailVisible and BackgroundColor, which are all worked out
 * from that single value. Select opens a Picker dialog for choosing a new result, and
 * PFEExtensions holds a helper on PFE values.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PelneRix
{
    /// <summary>
    /// Interaction logic for PassFailEmpty.xaml
    /// </summary>
    public partial class PassFailEmpty : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to EMPTY, which matches _pfe's starting value, so the control looks the same
        /// before any value is bound.
        /// </summary>
        public static readonly DependencyProperty PfeProperty = DependencyProperty.Register("Pfe", typeof(PFE), typeof(PassFailEmpty), new PropertyMetadata(PFE.EMPTY, OnPfePropertyChanged));

        public static readonly DependencyProperty TestProperty = DependencyProperty.Register("Test", typeof(string), typeof(PassFailEmpty), new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTestChanged));

        protected PFE _pfe = PFE.EMPTY;

        public PassFailEmpty()
        {
            InitializeComponent();
            // Makes the control the binding source of its content, so the XAML bindings read this
            // class's properties while the control itself keeps the inherited DataContext.
            ((FrameworkElement)Content).DataContext = this;
        }

        public string
            Test
        {
            get { return (string)GetValue(TestProperty); }
            set { SetValue(TestProperty, value); }
        }

        static void OnTestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public PFE
            Pfe
        {
            get
            {
                return _pfe;
            }

            set
            {
                SetValue(PfeProperty, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static void OnPfePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null)
            {
                if (e.Property != null)
                {
                    if (e.Property.Name == "Pfe")
                    {
                        ((PassFailEmpty)d)._pfe = (PFE)e.NewValue;
                        ((PassFailEmpty)d).OnPropertyChanged("");
                    }
                }
            }
        }

        public Visibility PassVisible
        {
            get
            {
                // Uses Hidden rather than Collapsed, so the check and the cross, which share one
                // grid cell, keep their layout. At most one of them is ever visible, and for EMPTY
                // or CANCEL neither is.
                return Pfe == PFE.PASS ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility FailVisible
        {
            get
            {
                return Pfe == PFE.FAIL ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string BackgroundColor
        {
            get
            {
                // WPF converts this color name to a brush for the Border's Background.
                return Pfe == PFE.EMPTY ? "LightGray" : "White";
            }
        }

        public static PFE Select()
        {
            // The dialog's choice is used only when ShowDialog returns true. In every other case
            // the result is CANCEL, a value that differs from all three list items.
            PFE retVal = PFE.CANCEL;
            Picker picker = new Picker(200);
            picker.Items.Add(new PickerItem(Properties.Resources.PfePass, PFE.PASS, 200));
            picker.Items.Add(new PickerItem(Properties.Resources.PfeFail, PFE.FAIL, 200));
            picker.Items.Add(new PickerItem(Properties.Resources.PfeEmpty, PFE.EMPTY, 200));
            var result = picker.ShowDialog();
            if ((result.HasValue && (result.Value == true)))
            {
                retVal = (PFE)picker.RetVal;
            }
            return retVal;
        }
    }

    public static class PFEExtensions
    {
        public static void Update(this ref PFE original, PFE newValue)
        {
            if (original == PFE.EMPTY)
            {
                original = newValue;
            }

            if (newValue == PFE.FAIL)
            {
                original = PFE.FAIL;
            }
        }
    }
}
