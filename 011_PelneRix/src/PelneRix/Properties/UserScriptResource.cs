/*
 * The XAML that UserForm and DynamicXamlControl wrap around every form. UserXamlHeader ends the
 * "<Grid " start tag of the wrapper with the namespaces forms use (x, local for PelneRix, sys).
 * UserFormDictionary is a ResourceDictionary whose inner part goes into the wrapper's resources:
 * the converters and the styles and templates that give a form its fields:
 *   PrilelixBox (TextBox, Tag "name;options"), PrilelixCheckBox, PrilelixButton (Tag "save",
 *   "chain Form", "user Sub", ...), PrilelixTable (ListBox, Tag "table;numrows n"),
 *   PrilelixSubform (ContentControl, Tag "prefix;subform File"), PrilelixLabelBox (ContentControl,
 *   Tag "name;options", Content "LABEL text;WIDTH label,box") and PrilelixImage (Button, Tag
 *   "name;file a.png,b.png").
 */
namespace PelneRix.Properties
{
    /// <summary>
    /// Only strings live here and nothing is parsed in this class; callers splice the text into a
    /// larger XAML document and load it themselves.
    /// </summary>
    public static class UserScriptResource
    {
        /// <summary>
        /// The text has no element name and opens with the default xmlns attribute, so it must
        /// follow text that already ends in "&lt;Grid ". It closes the start tag with " &gt;", so
        /// the form's own markup comes straight after. Prefix local maps to the PelneRix assembly
        /// and sys to System in mscorlib.
        /// </summary>
        public static string UserXamlHeader =>
            "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n" +
            " xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"\n" +
            " xmlns:local=\"clr-namespace:PelneRix;assembly=PelneRix\"\n" +
            " xmlns:sys=\"clr-namespace:System;assembly=mscorlib\" >\n";

        /// <summary>
        /// A fragment with no braces, always placed after "{Binding ". It makes the element itself
        /// the binding source, so each converter receives the whole control (for example to read
        /// its Tag) and not one property. Example: "{Binding RelativeSource={RelativeSource Self},
        /// Mode=OneWay, Converter={StaticResource TagValueConverter}}".
        /// </summary>
        const string Self = "RelativeSource={RelativeSource Self}";

        /// <summary>
        /// The converters come first, and PrilelixBox comes before PrilelixLabelBox, because
        /// StaticResource finds only entries defined earlier in the dictionary. PrilelixBox's Text
        /// binding is OneWay, so typing is never passed back through TagValueConverter. Inside
        /// templates, Self is the templated Grid, Label, TextBox or Image, not the ContentControl
        /// or Button. The label box's TextBox copies the outer Tag through TemplateBinding.
        /// PrilelixButton's Visibility binds to the DataContext property
        /// bIdontWantThisToShowUpInThePdfs.
        /// </summary>
        public static string UserFormDictionary =>
            "<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"" +
            " xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:local=\"clr-namespace:PelneRix;assembly=PelneRix\">\n" +
            "<local:TagValueConverter x:Key=\"TagValueConverter\" />\n" +
            "<local:TagValueReadOnlyConverter x:Key=\"TagValueReadOnlyConverter\" />\n" +
            "<local:TagValueBackgroundConverter x:Key=\"TagValueBackgroundConverter\" />\n" +
            "<local:TableConverter x:Key=\"TableConverter\" />\n" +
            "<local:AttachButtonConverter x:Key=\"AttachButtonConverter\" />\n" +
            "<local:AttachContentConverter x:Key=\"AttachContentConverter\" />\n" +
            "<local:PrilelixImageConverter x:Key=\"PrilelixImageConverter\" />\n" +
            "<local:PrilelixLabelBoxWidthConverter x:Key=\"PrilelixLabelBoxWidthConverter\" />\n" +
            "<Style x:Key=\"PrilelixBox\" TargetType=\"TextBox\">\n" +
            " <Setter Property=\"Text\" Value=\"{Binding " + Self + ", Mode=OneWay, Converter={StaticResource TagValueConverter}}\" />\n" +
            " <Setter Property=\"IsReadOnly\" Value=\"{Binding " + Self + ", Converter={StaticResource TagValueReadOnlyConverter}}\" />\n" +
            " <Setter Property=\"Background\" Value=\"{Binding " + Self + ", Converter={StaticResource TagValueBackgroundConverter}}\" />\n" +
            "</Style>\n" +
            "<Style x:Key=\"PrilelixCheckBox\" TargetType=\"CheckBox\">\n" +
            " <Setter Property=\"Background\" Value=\"{Binding " + Self + ", Converter={StaticResource TagValueBackgroundConverter}}\" />\n" +
            "</Style>\n" +
            "<Style x:Key=\"PrilelixButton\" TargetType=\"Button\">\n" +
            " <Setter Property=\"Uid\" Value=\"{Binding " + Self + ", Converter={StaticResource AttachButtonConverter}}\" />\n" +
            " <Setter Property=\"Visibility\" Value=\"{Binding bIdontWantThisToShowUpInThePdfs}\" />\n" +
            "</Style>\n" +
            "<Style x:Key=\"PrilelixTable\" TargetType=\"ListBox\">\n" +
            " <Setter Property=\"ItemsSource\" Value=\"{Binding " + Self + ", Converter={StaticResource TableConverter}}\" />\n" +
            "</Style>\n" +
            "<Style x:Key=\"PrilelixSubform\" TargetType=\"ContentControl\">\n" +
            " <Setter Property=\"Template\"><Setter.Value><ControlTemplate TargetType=\"ContentControl\">\n" +
            "  <Grid Uid=\"{Binding " + Self + ", Converter={StaticResource AttachContentConverter}}\" />\n" +
            " </ControlTemplate></Setter.Value></Setter>\n" +
            "</Style>\n" +
            "<Style x:Key=\"PrilelixLabelBox\" TargetType=\"ContentControl\">\n" +
            " <Setter Property=\"Template\"><Setter.Value><ControlTemplate TargetType=\"ContentControl\">\n" +
            "  <StackPanel Orientation=\"Horizontal\">\n" +
            "   <Label Width=\"{Binding " + Self + ", Converter={StaticResource PrilelixLabelBoxWidthConverter}}\" />\n" +
            "   <TextBox Tag=\"{TemplateBinding Tag}\" Style=\"{StaticResource PrilelixBox}\" Width=\"{Binding " + Self + ", Converter={StaticResource PrilelixLabelBoxWidthConverter}}\" />\n" +
            "  </StackPanel>\n" +
            " </ControlTemplate></Setter.Value></Setter>\n" +
            "</Style>\n" +
            "<Style x:Key=\"PrilelixImage\" TargetType=\"Button\">\n" +
            " <Setter Property=\"Template\"><Setter.Value><ControlTemplate TargetType=\"Button\">\n" +
            "  <Border><Grid><Grid><Image Source=\"{Binding " + Self + ", Converter={StaticResource PrilelixImageConverter}}\" /></Grid></Grid></Border>\n" +
            " </ControlTemplate></Setter.Value></Setter>\n" +
            "</Style>\n" +
            "</ResourceDictionary>";
    }
}
