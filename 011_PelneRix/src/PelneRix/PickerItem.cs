/*
 * Holds one choice in a Picker: its display text and the value returned when it is clicked. Its
 * size, font and brush are read from the owning picker through m_Picker at each access. m_Picker
 * is assigned in an object initializer after construction, so the getters fall back to fixed
 * defaults whenever no picker is set. An item whose text equals Picker.spacer keeps its place in
 * the layout but shows no button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace PelneRix
{
	/// <summary>
	/// PickerItem is an HMI element used in the Bumpdown and Picker windows.
	/// </summary>
	public class PickerItem : INotifyPropertyChanged
	{
		public double MinWidth { get; set; } = 200;
		public PickerItem(string str, object item, double minWidth = 200)
		{
			MinWidth = minWidth;
			Text = str;
			m_RetVal = item;
		}

		public string Text { get => m_Text; set => SetProperty(ref m_Text, value); }

		public object RetVal { get => m_RetVal; set => SetProperty(ref m_RetVal, value); }

		/// <summary>
		/// The picker's PickerForeground, when set, overrides the item's own brush, so a brush set
		/// through this property shows only while the picker has none.
		/// </summary>
		public Brush TextBrush
		{
			get
			{
				Brush ret = m_TextBrush;
				if (m_Picker != null && m_Picker.PickerForeground != null)
				{
					ret = m_Picker.PickerForeground;
				}
				return ret;
			}
			set => SetProperty(ref m_TextBrush, value);
		}

		/// <summary>
		/// The picker's font size is used when there is one, and "20" otherwise.
		/// </summary>
		public string PickerFontSize
		{
			get
			{
				if (m_Picker != null) { return m_Picker.PickerFontSize; }
				return "20";
			}
		}

		public Visibility PickValueVisible
		{
			get
			{
				// Hidden rather than Collapsed, so a spacer still takes up room in the wrap panel.
				return (Text == Picker.spacer) ? Visibility.Hidden : Visibility.Visible;
			}
		}

		/// <summary>
		/// The default is "50", and a spacer gets "15". A picker height is used only when
		/// mg.IntTryParse gives more than 50 for it; for example "70" applies to every item,
		/// spacers included, while "40" leaves "50" or "15".
		/// </summary>
		public string PickerButtonHeight
		{
			get
			{
				string ret = "50"; // default value
				if (m_Picker != null)
				{
					if (Text == Picker.spacer)
					{ ret = "15"; }

					// Picker can be set with a different value.
					if (mg.IntTryParse(m_Picker.PickerButtonHeight) > 50) { ret = m_Picker.PickerButtonHeight; }
				}
				return ret;
			}
		}

		string m_Text;
		public Picker m_Picker;
		object m_RetVal;
		/// <summary>
		/// Black unless replaced; TextBrush may still return the picker's brush instead.
		/// </summary>
		Brush m_TextBrush = Brushes.Black;

		/// <summary>
		/// Returns false and raises nothing when the new value equals the old one. Otherwise it
		/// stores the value, runs onChanged and then notifies under the caller's property name.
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

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(
	[System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
