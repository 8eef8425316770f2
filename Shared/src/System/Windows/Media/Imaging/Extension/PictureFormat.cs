/*
 * Image file formats offered to the user, each tagged with a short name, a display label and a
 * radio button as the control that presents it.
 */
using Shared.Extension;
using System.Windows.Controls;

namespace System.Windows.Media.Imaging.Extension
{
    /// <summary>
    /// The enum-level attribute names and labels the whole group of format choices for display.
    /// </summary>
    [EnumExtension(Name = "フォーマット", DisplayName = "画像フォーマット")]
    public enum PictureFormat
    {
        [EnumExtension(Name = "PNG", DisplayName = "PNGフォーマット", Control = typeof(RadioButton))]
        PNG,
        [EnumExtension(Name = "JPEG", DisplayName = "JPEGフォーマット", Control = typeof(RadioButton))]
        JPG,
        [EnumExtension(Name = "TIFF", DisplayName = "TIFFフォーマット", Control = typeof(RadioButton))]
        TIF,
        [EnumExtension(Name = "GIFF", DisplayName = "GIFフォーマット", Control = typeof(RadioButton))]
        GIF,
        [EnumExtension(Name = "BMP", DisplayName = "BMPフォーマット", Control = typeof(RadioButton))]
        BMP
    }
}
