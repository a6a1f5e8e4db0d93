/*
 * A WPF dialog that is its own DataContext, so the XAML binds straight to its properties. The
 * caller fills Items with PickerItem entries through Add, AddItem or AddStr, then shows the window
 * modally. Clicking an item sets RetVal and RetValStr and closes with true. The Return key, OK or
 * the touch keypad close with the typed text instead, and Cancel closes with false. The item list
 * wraps into columns inside a horizontally scrolling ListBox, and its page buttons appear only
 * after rendering shows that the content is wider than the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelneRix
{
	/// <summary>
	/// Interaction logic for Picker.xaml
	/// </summary>
    public partial class Picker : Window, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public const string spacer = "spacer";

		public string HelpText = "";
		public Brush PickerForeground = null;
		public string PickerFontSize         { get; set; } = "20";
		public string PickerButtonHeight = "50";
		protected string _RetValString = "";
		public string EnterValue             { get; set; } = "";

		public string MaxHeightStr       { get; set; } = "600";
		public string MaxWidthStr        { get; set; } = "1000";

		private string m_Prompt;
		private object m_RetVal;

		/// <summary>
		/// MinWidth is set before InitializeComponent, so the window and every PickerItem built
		/// later share it.
		/// </summary>
		public Picker(double minWidth = 200)
        {
			this.MinWidth = minWidth;
            InitializeComponent();

            this.DataContext = this;
			Owner = mg.GetActiveWindow();
		}

		public Picker(List<string> items, double minWidth = 200) : this(minWidth)
		{
			Add(items);
			// scroller for multiple pages 
			ScrollViewer scrollViewer = (ScrollViewer)GetDescendantByType(Horizontal, typeof(ScrollViewer));
		}
		
		/// <summary>
		/// Write-only. It fills EnterValue, the text box's bound source, and raises a change under
		/// its own name.
		/// </summary>
		public string m_InitialEnterBoxValue
		{
			set
			{
				EnterValue = value;
				OnPropertyChanged("m_InitialEnterBoxValue");
			}
		}

		public string Prompt { get => m_Prompt; set => SetProperty(ref m_Prompt, value); }

		/// <summary>
		/// Returns false and raises nothing when the new value equals the old one under the default
		/// comparer. Otherwise it stores the value, runs onChanged, and then raises PropertyChanged
		/// with the caller's property name.
		/// </summary>
		protected bool SetProperty<T>(ref T backingStore, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "", Action onChanged = null)
		{
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return false;

			backingStore = value;
			onChanged?.Invoke();
			OnPropertyChanged(propertyName);
			return true;
		}

		protected void OnPropertyChanged(
[System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Returns the stored string when one was set, and otherwise the live text of EnterBox.
		/// After an item click that is the item's text; otherwise it is whatever was typed.
		/// </summary>
		public string RetValStr
		{
			get
			{
				if (_RetValString != "") { return _RetValString; }
				return EnterBox.Text.ToString();
			}
			set { _RetValString = value; }
		}
		/// <summary>
		/// True for a null or empty prompt; the XAML data trigger then collapses the prompt line.
		/// </summary>
		public bool HidePrompt { get { return string.IsNullOrEmpty(m_Prompt); } }

		public ObservableCollection<PickerItem> Items { get => m_Items; set => SetProperty(ref m_Items, value); }

		ObservableCollection<PickerItem> m_Items = new ObservableCollection<PickerItem>();

		/// <summary>
		/// Convert.ToInt32 turns a null RetVal into 0. For items added through Add, RetVal is the
		/// original list position, so picking "C" from ["A","","C"] gives 2 even though the empty
		/// entry was skipped.
		/// </summary>
		public int RetValInt { get { return Convert.ToInt32(m_RetVal); } }
		public object RetVal { get => m_RetVal; set => SetProperty(ref m_RetVal, value); }

		void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		/// <summary>
		/// RetValStr is set from EnterValue; if that is empty, the getter falls back to the text
		/// box.
		/// </summary>
		private void EndPicker()
        {
			DialogResult = true;
			RetValStr = EnterValue;
			Close();
		}

        private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			EndPicker();
		}

        /// <summary>
        /// Visible whenever the viewport width and the content width differ; the setter discards
        /// any value.
        /// </summary>
        public Visibility PageButtonsVisible
        {
            get
            {
                ScrollViewer scrollViewer = (ScrollViewer)GetDescendantByType(Horizontal, typeof(ScrollViewer));
                if (scrollViewer.ActualWidth != scrollViewer.ExtentWidth)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// The Help button is shown only when HelpText is non-empty; the setter discards any value.
        /// </summary>
        public Visibility helpVisible
        {
            get
            {
                if (HelpText != "") { return Visibility.Visible; }
                return Visibility.Collapsed;
            }
            set
            {
            }
        }

        /// <summary>
        /// Scrolls by one viewport width. Because the wrap panel stacks vertically and flows into
        /// new columns, this moves one page of columns.
        /// </summary>
        void MoveRight_Click(object sender, RoutedEventArgs e)
		{
			ScrollViewer scrollViewer = (ScrollViewer)GetDescendantByType(Horizontal, typeof(ScrollViewer));
			scrollViewer.PageRight();
		}

		void MoveLeft_Click(object sender, RoutedEventArgs e)
		{
			ScrollViewer scrollViewer = (ScrollViewer)GetDescendantByType(Horizontal, typeof(ScrollViewer));
			scrollViewer.PageLeft();
		}

		/// <summary>
		/// Empty strings get no button, but each item keeps its index in the caller's list as
		/// RetVal.
		/// </summary>
		public void Add(List<string> Strings)
		{
			for (int i = 0; i < Strings.Count; i++)
			{
				if (Strings[i].Length > 0)
				{
					Items.Add(new PickerItem(Strings[i], i, MinWidth) { m_Picker = this });
				}
			}
		}

		/// <summary>
		/// Lets the caller attach any payload. A null payload makes a click return the item's text
		/// instead.
		/// </summary>
		public void AddItem(string str, object obj)
		{
			Items.Add(new PickerItem(str, obj, MinWidth) { m_Picker = this });
		}
		/// <summary>
		/// Unlike Add, empty strings are kept, and each item returns its own text as RetVal.
		/// </summary>
		public void AddStr(List<string> Strings)
		{
			for (int i = 0; i < Strings.Count; i++)
			{
				Items.Add(new PickerItem(Strings[i], Strings[i], MinWidth) { m_Picker = this });
			}
		}

		/// <summary>
		/// Controls both the entry box and the OK button through the visibility converter.
		/// </summary>
		public bool EnterBoxVisible { get; set; }

		/// <summary>
		/// Attached to the TextBlock that wraps the text box, so a Return pressed in the box
		/// bubbles up here and finishes the dialog the same way as OK.
		/// </summary>
		private void EnterBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				DialogResult = true;
				RetValStr = EnterValue;
				Close();
			}
		}

        // handles the keyboard entry box on Picker, activates when keyboard button is pressed. Added for touch mode.
        private void EnterBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Is touch mode on?
            if (mg.m_bTouchMode == false)
            {
                return; // No, return
            }
            // The keypad is handed the text box and its current text before ShowDialog blocks
            // until the user finishes.
            NumberPad kp = new NumberPad();

            TextBox tb = sender as TextBox;
            kp.TextBoxInit(tb);

            kp.m_InitialValue = tb.Text;
            kp.ShowDialog();

            if (sender is TextBox)
            {
                TextBox tempTxtBox = sender as TextBox;
                // "discard" is the keypad's answer for no entry. Any other result, with its units
                // appended, becomes the returned text and closes the picker.
                if (kp.ResultValue != "discard")
                {
                    tempTxtBox.Text = kp.ResultValue + kp.m_Units;
                    EnterValue = tempTxtBox.Text;
                    RetValStr = EnterValue;
                    DialogResult = true;
                    Close();
                }
                else // Clear the red border that actually belongs to the highlighted list item? But its gone now. (Changed TB Focus on event)
                {
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(tempTxtBox as TextBox), null);
                    Keyboard.ClearFocus();
                }
            }
        }

        private void Item_Button_Click(object sender, RoutedEventArgs e)
		{
			// Each button's DataContext is the PickerItem it was generated for by the ListBox item
			// template.
			PickerItem pickerItem = (sender as Button).DataContext as PickerItem;

			// If RetVal is null on the pickeritem (such as if you are working with a Tuple), the string in the editbox will be returned.
			if (pickerItem.RetVal == null) { RetVal = pickerItem.Text; }
			else { RetVal = pickerItem.RetVal; }

			// Setting the text here means RetValStr no longer falls back to the entry box for this
			// pick.
			RetValStr = pickerItem.Text;
			DialogResult = true;
			Close();
		}

        // On load, sees if there are arrows to display for multiple pages.
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Sizes are known only after the first render. The arrows are shown when the content
            // is wider than the view and are never hidden again.
            ScrollViewer scrollViewer = (ScrollViewer)GetDescendantByType(Horizontal, typeof(ScrollViewer));
            if (scrollViewer.ActualWidth < scrollViewer.ExtentWidth)
            {
                RightPageButton.Visibility = Visibility.Visible;
                LeftPageButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Searches depth-first and returns the first element whose runtime type is exactly the one
        /// requested; subclasses do not match. ApplyTemplate is called on each element, so
        /// templated children such as a ListBox's ScrollViewer exist even before layout. Returns
        /// null when nothing matches.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
		{
			if (element == null)
			{
				return null;
			}
			if (element.GetType() == type)
			{
				return element;
			}
			Visual foundElement = null;
			if (element is FrameworkElement)
			{
				(element as FrameworkElement).ApplyTemplate();
			}
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
			{
				Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
				foundElement = GetDescendantByType(visual, type);
				if (foundElement != null)
				{
					break;
				}
			}
			return foundElement;
		}

		/// <summary>
		/// The help text is shown in its own modal window, and the picker waits until it closes.
		/// </summary>
		private void OnHelpClick(object sender, RoutedEventArgs e)
		{
			HelpWindow helpWindow = new HelpWindow(HelpText);
			helpWindow.ShowDialog();
		}
    }
}
