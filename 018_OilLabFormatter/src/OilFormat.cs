/*
 * Builds collections of OilFormat rows, one per column or element name, for display in WPF. The
 * CSV loaders first check that the file can be opened exclusively, then split its first line into
 * names; one variant also pads with blank rows up to the mapping count. The XML loader lists
 * element names instead. The loaders ignore the instance's own state and return a new collection,
 * or null after showing an error box.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

public class OilFormat: INotifyPropertyChanged
{
    #region FIELDS

    #region Protected
    protected string _LabFormat;
    protected ObservableCollection<string> _LabFormatColumns;
    protected ObservableCollection<MappingData> _Mappings;
    protected MappingData _SelectedMap;
    protected Brush _Background;
    #endregion
    #endregion
    #region PROPERTIES

    #region Getters and Setters

    #region Public
    public string LabFormat
    {
        get { return _LabFormat; }
        set
        {
            _LabFormat = value;
            OnPropertyChanged("LabFormat");
        }
    }
    public ObservableCollection<string> LabFormatColumns
    {
        get { return _LabFormatColumns; }
        set
        {
            _LabFormatColumns = value;
            OnPropertyChanged("LabFormatColumns");
        }
    }
    public ObservableCollection<MappingData> Mappings
    {
        get { return _Mappings; }
        set
        {
            _Mappings = value;
            OnPropertyChanged("Mappings");
        }
    }
    public MappingData SelectedMap
    {
        get { return _SelectedMap; }
        set
        {
            _SelectedMap = value;
            OnPropertyChanged("SelectedMap");
        }
    }
    public Brush Background
    {
        get { return _Background; }
        set
        {
            _Background = value;
            OnPropertyChanged("Background");
        }
    }
    #endregion
    #endregion
    #endregion

    #region INotifyPropertyChanged implementation
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    public ObservableCollection<OilFormat> LoadCollectionData(string inputSheet)
    {
        ObservableCollection<OilFormat> _LabFormat = new ObservableCollection<OilFormat>();
        try
        {
            // Opening with FileShare.None fails if another process holds the file. Any exception,
            // including a missing file, is reported with the in-use message and the method returns
            // null.
            FileStream stream = new FileStream(inputSheet, FileMode.Open, FileAccess.Read, FileShare.None);
            stream.Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show("File is in use. Close it and try again", "ERROR");
            return null;
        }

        string[] lines = File.ReadAllLines(inputSheet);

        if (lines.Length > 0)
        {
            // Only the header line is used. Each comma-separated piece becomes a white-backed row
            // with its double quotes stripped, so "Sample","Date" gives Sample and Date.
            var format = lines[0].Split(',');
            foreach (var item in format)
            {
                _LabFormat.Add(item: new OilFormat()
                {
                    LabFormat = item.Replace($"\"", ""),
                    Background = Brushes.White
                });
            }
            return _LabFormat;
        }
        else
        {
            MessageBox.Show("Empty file", "ERROR");
            return null;
        }
    }

    public ObservableCollection<OilFormat> LoadCollectionData(string inputSheet, ObservableCollection<MappingData> mappings)
    {
        ObservableCollection<OilFormat> _LabFormat = new ObservableCollection<OilFormat>();
        try
        {
            FileStream stream = new FileStream(inputSheet, FileMode.Open, FileAccess.Read, FileShare.None);
            stream.Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show("File is in use. Close it and try again", "ERROR");
            return null;
        }

        // Counts the header columns so that the padding loop below starts after them.
        int count = 0;
        string[] lines = File.ReadAllLines(inputSheet);

        if (lines.Length > 0)
        {
            var format = lines[0].Split(',');
            foreach (var item in format)
            {
                _LabFormat.Add(item: new OilFormat()
                {
                    LabFormat = item.Replace($"\"", ""),
                    Background = Brushes.White
                });
                count++;
            }
        
            // Adds blank rows until there are as many rows as mappings. For example, 3 header
            // columns and 5 mappings add 2 blanks, while 6 columns and 5 mappings add nothing.
            for(;count < mappings.Count();count++)
            {
                _LabFormat.Add(item: new OilFormat()
                {
                    LabFormat = "",
                    Background = Brushes.White
                });
            }


            return _LabFormat;
        }
        else
        {
            MessageBox.Show("Empty file", "ERROR");
            return null;
        }
    }
    public ObservableCollection<OilFormat> LoadXMLData(string inputSheet)
    {
        ObservableCollection<OilFormat> _LabFormat = new ObservableCollection<OilFormat>();
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // With no resolver, external DTDs and entities are not fetched. Unlike the CSV loaders,
        // this method makes no lock or empty check, so a load exception reaches the caller.
        doc.XmlResolver = null;
        doc.Load(inputSheet);

        // Stays the document's first node unless an EQUIPMENT child is found by the loop below.
        System.Xml.XmlNode root = doc.FirstChild; ;

        // Adds the names of the top-level children in order, up to but not including the first
        // EQUIPMENT element.
        foreach (System.Xml.XmlNode n in doc.DocumentElement.ChildNodes)
        {
            if (n.Name == "EQUIPMENT")
            {
                root = n;
                break;
            }
            _LabFormat.Add(item: new OilFormat()
            {
                LabFormat = n.Name
            });
        }
        if (root == doc.DocumentElement) return _LabFormat;
        // Next adds the names of the EQUIPMENT element's children, stopping at the first TEST
        // element. These rows are given no Background.
        foreach (System.Xml.XmlNode n in root.ChildNodes)
        {
            if (n.Name == "TEST")
            {
                break;
            }
            _LabFormat.Add(item: new OilFormat()
            {
                LabFormat = n.Name
            });
        }
        return _LabFormat;
    }

    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
    {
        try
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        catch (Exception ex)
        {
        }
    }
}
