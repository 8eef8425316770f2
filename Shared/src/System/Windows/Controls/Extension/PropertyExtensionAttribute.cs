/*
 * Declares an attribute whose public fields are set as named arguments and carry layout, text,
 * control-type and file-dialog settings for a property. The three width fields start as NaN,
 * IsVisible starts true and Orientation starts as Box. All other fields start null or false.
 */
using System.Windows.Data;

namespace System.Windows.Controls.Extension;

public class PropertyExtensionAttribute : Attribute
{
    public double HeaderWidth = double.NaN;
    public double ControlWidth = double.NaN;
    public double ItemWidth = double.NaN;
    public string Header;
    public string Content;
    public string Description;
    public string Tooltip;
    public Type Layout;
    public Type Control;
    public bool IsHidden;
    public bool IsSeparator;
    public bool IsGroup;
    public bool IsMember;
    public bool IsVisible = true;
    public LayoutOrientation Orientation = LayoutOrientation.Box;
    public StringType StringType;
    public string ActionTitle;
    public string CommandTitle;
    public string Filter;
    public string DefaultExtension;
    public IValueConverter? Converter;
}
