/*
 * Base type for bindable models. It declares the PropertyChanged event and a live-update flag, and
 * provides empty virtual Refresh and UpdateLiveRead hooks that subclasses override.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace PelneRix
{
    public class BasePropertyChangeModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public bool m_bLiveUpdate = false;
        public virtual void Refresh()
        {

        }
        public virtual void UpdateLiveRead()
        {

        }
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
