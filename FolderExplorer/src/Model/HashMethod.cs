/*
 * Lists the hash algorithm choices; without [Flags], a value names one algorithm, and each
 * member's attribute names a RadioButton control.
 */
using Shared.Extension;

namespace FolderExplorer.Model
{
    [EnumExtension(Name = "{OptionHashArgo}", DisplayName = "{OptionHashArgoDisplayName}")]
    public enum HashMethod
    {
        /// <summary>
        /// NA is zero, so it is the value of any HashMethod field left unset.
        /// </summary>
        [EnumExtension(Name = "{OptionHashNA}", DisplayName = "{OptionHashNADisplayName}", Control = typeof(System.Windows.Controls.RadioButton))]
        NA,
        [EnumExtension(Name = "MD5", DisplayName = "MD5", Control = typeof(System.Windows.Controls.RadioButton))]
        MD5,
        [EnumExtension(Name = "SHA1", DisplayName = "SHA1", Control = typeof(System.Windows.Controls.RadioButton))]
        SHA1,
        [EnumExtension(Name = "SHA256", DisplayName = "SHA256", Control = typeof(System.Windows.Controls.RadioButton))]
        SHA256,
    }
}
