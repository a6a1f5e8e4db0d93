/*
 * Holds one mapping entry's text and a selectable flag. Each setter raises PropertyChanged after
 * it assigns the value, so a WPF binding redraws the entry. OilFormat's two-argument loader reads
 * only how many of these entries there are.
 */
using System;
using System.ComponentModel;

public class MappingData: INotifyPropertyChanged
{
    #region FIELDS

    #region Protected
    protected string _MapText;
    protected bool _IsSelectable;
    #endregion
    #endregion
    #region PROPERTIES

    #region Getters and Setters

    #region Public
    public string MapText
    {
        get { return _MapText; }
        set
        {
            _MapText = value;
            OnPropertyChanged("MapText");
        }
    }
    public bool IsSelectable
    {
        get { return _IsSelectable; }
        set
        {
            _IsSelectable = value;
            OnPropertyChanged("IsSelectable");
        }
    }
    #endregion
    #endregion
    #endregion

    #region BASE IMPLEMENTATIONS

    #region Constructors
    /// <summary>
    /// The constructor assigns through the properties rather than the fields, so construction also
    /// raises PropertyChanged, although no handler can be attached yet. Every new entry starts
    /// selectable.
    /// </summary>
    public MappingData(string mapping)
    {
        MapText = mapping;
        IsSelectable = true;
    }
    #endregion

    #region INotifyPropertyChanged implementation
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
    {
        try
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        catch(Exception ex)
        {
        }
    }
    #endregion

    #endregion
}
