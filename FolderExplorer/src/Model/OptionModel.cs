/*
 * User options shown in a generated settings form, where PropertyExtension attributes carry
 * brace-wrapped text keys, widths, control types and layouts. Each bool GroupTextN property is
 * marked IsGroup and opens a section; the IsMember properties after it are the editable entries.
 * Every setter stores its value and raises PropertyChanged even when the value is unchanged. Reset
 * reassigns every option through its setter to the same defaults the backing fields start with, so
 * any change to a default must be made in both places.
 */
using System.ComponentModel;
using System.Windows.Controls.Extension;
using System.Windows.Controls;

using FolderExplorer.Model;

using Shared.Core;

namespace FolderExplorer.Model;

/// <summary>
/// オプションモデル
/// </summary>
[PropertyExtension(Orientation = LayoutOrientation.Vertical, Header = "{OptionTitle}")]
public class OptionModel : BindableObject
{
    /// <summary>
    /// Section marker only: this class never reads or sets its bool value.
    /// </summary>
    [PropertyExtension(IsGroup = true, Header = "{OptionBaseSetting}")]
    public bool GroupText1 { get; set; } = default!;
    /// <summary>
    /// Number of search threads, default 3. The setter accepts any int, including 0 or negative
    /// values.
    /// </summary>
    private int _ThreadCount = 3;
    [PropertyExtension(IsMember = true, Header = "{OptionSearchThread}", HeaderWidth = 150, Description = "{OptionSearchThreadDescription}", ControlWidth = 50)]
    public int ThreadCount
    {
        get => _ThreadCount;
        set
        {
            _ThreadCount = value;
            // Raised without comparing old and new values, so assigning the current value still
            // notifies listeners.
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// The default folder filter combines eleven SearchFolderType flags; Reset repeats the same
    /// combination.
    /// </summary>
    private SearchFolderType _SearchFolderType = SearchFolderType.Hidden
                         | SearchFolderType.System
                         | SearchFolderType.Archive
                         | SearchFolderType.ReadOnly
                         | SearchFolderType.Normal
                         | SearchFolderType.Encrypted
                         | SearchFolderType.Compressed
                         | SearchFolderType.Offline
                         | SearchFolderType.NotContentIndexed
                         | SearchFolderType.Pinned
                         | SearchFolderType.Unpinned;
    /// <summary>
    /// The attributes request check boxes in a WrapPanel, 510 wide overall and 160 per item.
    /// </summary>
    [PropertyExtension(IsMember = true, Header = "{OptionSearchFolderType}", HeaderWidth = 150, Description = "{OptionSearchFolderTypeDescription}", Control = typeof(CheckBox), Layout = typeof(WrapPanel), ControlWidth = 510, ItemWidth = 160)]
    public SearchFolderType SearchFolderType
    {
        get => _SearchFolderType;
        set
        {
            _SearchFolderType = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// The file filter default matches the folder filter flag for flag, using SearchFileType
    /// instead.
    /// </summary>
    private SearchFileType _SearchFileType = SearchFileType.Hidden
                         | SearchFileType.System
                         | SearchFileType.Archive
                         | SearchFileType.ReadOnly
                         | SearchFileType.Normal
                         | SearchFileType.Encrypted
                         | SearchFileType.Compressed
                         | SearchFileType.Offline
                         | SearchFileType.NotContentIndexed
                         | SearchFileType.Pinned
                         | SearchFileType.Unpinned;
    [PropertyExtension(IsMember = true, Header = "{OptionSearchFileType}", HeaderWidth = 150, Description = "{OptionSearchFileTypeDescription}", Control = typeof(CheckBox), Layout = typeof(WrapPanel), ControlWidth = 510, ItemWidth = 160)]
    public SearchFileType SearchFileType
    {
        get => _SearchFileType;
        set
        {
            _SearchFileType = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Opens the anonymization section, which holds the folder-name and file-name switches.
    /// </summary>
    [PropertyExtension(IsGroup = true, Header = "{OptionAnonymize}")]
    public bool GroupText2 { get; set; } = default!;
    /// <summary>
    /// Both anonymization switches default to false, and Reset sets them back to false.
    /// </summary>
    private bool _AnonymizeFolder = false;
    [PropertyExtension(IsMember = true, Header = "{OptionFolderName}", Content = "{OptionAnonymizeContent}", HeaderWidth = 150, Description = "{OptionAnonymizeFolderDescription}")]
    public bool AnonymizeFolderName
    {
        get => _AnonymizeFolder;
        set
        {
            _AnonymizeFolder = value;
            RaisePropertyChanged();
        }
    }
    private bool _AnonymizeFile = false;
    [PropertyExtension(IsMember = true, Header = "{OptionFileName}", Content = "{OptionAnonymizeContent}", HeaderWidth = 150, Description = "{OptionAnonymizeFileDescription}")]
    public bool AnonymizeFileName
    {
        get => _AnonymizeFile;
        set
        {
            _AnonymizeFile = value;
            RaisePropertyChanged();
        }
    }

    [PropertyExtension(IsGroup = true, Header = "{OptionErrorGroup}")]
    public bool GroupText3 { get; set; } = default!;
    private bool _CheckErrors = false;
    /// <summary>
    /// The header, content and description all reuse the same key.
    /// </summary>
    [PropertyExtension(IsMember = true, Header = "{OptionCheckErrors}", Content = "{OptionCheckErrors}", HeaderWidth = 150, Description = "{OptionCheckErrors}")]
    public bool CheckErrors
    {
        get => _CheckErrors;
        set
        {
            _CheckErrors = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// In this class, cascading is independent of CheckErrors; neither setter reads the other
    /// option.
    /// </summary>
    private bool _CascadeErrorFiles = false;
    [PropertyExtension(IsMember = true, Header = "{OptionLogFileCascade}", Content = "{OptionDoCascadeErrorLog}", HeaderWidth = 150, Description = "{OptionDoCascadeErrorLogDescription}")]
    public bool CascadeErrorFiles
    {
        get => _CascadeErrorFiles;
        set
        {
            _CascadeErrorFiles = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// Default length limit of 260; like ThreadCount, this setter does no range check.
    /// </summary>
    private int _MaxFileLength = 260;
    [PropertyExtension(IsMember = true, Header = "{OptionErrorFileLength}", Content = "{OptionErrorFileLength}", ControlWidth = 50, HeaderWidth = 150, Description = "{OptionErrorFileLength}")]
    public int MaxFileLength
    {
        get => _MaxFileLength;
        set
        {
            _MaxFileLength = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// The default is held only in the backing field, so this initializer does not fill
    /// InvalidCharacterArray.
    /// </summary>
    private string _InvalidCharacters = "~\"#%&*:<>?/\\{|}㉑㉒㉓㉔㉕㉖㉗㉘㉙㉚㉛㉜㉝㉞㉟㊱㊲㊳㊴㊵㊶㊷㊸㊹㊺㊻㊼㊽㊾㊿";
    /// <summary>
    /// A public field filled only by the InvalidCharacters setter; on a new instance it stays null
    /// until that setter or Reset runs.
    /// </summary>
    public char[] InvalidCharacterArray = default!;
    [PropertyExtension(IsMember = true, Header = "{OptionErrorInvalidCharacters}", Content = "{OptionErrorInvalidCharacters}", ControlWidth = 500, HeaderWidth = 150, Description = "{OptionErrorInvalidCharacters}")]
    public string InvalidCharacters
    {
        get => _InvalidCharacters;
        set
        {
            _InvalidCharacters = value;
            // Splits the string into one char per UTF-16 code unit, so "<>?" becomes three chars.
            // The array is rebuilt on every assignment, even an identical one.
            InvalidCharacterArray = value.ToCharArray();
            RaisePropertyChanged();
        }
    }

    [PropertyExtension(IsGroup = true, Header = "{OptionCheckUpdateTargetFile}")]
    public bool GroupText4 { get; set; } = default!;
    /// <summary>
    /// By default Attributes, CreationTime, LastWriteTime, Size and Hash are compared:
    /// 0x02|0x04|0x10|0x20|0x40 = 0x76. LastAccessTime is left out.
    /// </summary>
    private CompareElement _CompareElements = CompareElement.Attributes | CompareElement.CreationTime | CompareElement.LastWriteTime | CompareElement.Size | CompareElement.Hash;
    [PropertyExtension(IsMember = true, Header = "{OptionCheckUpdateTargetFileHeader}",Control = typeof(CheckBox), HeaderWidth = 150, Layout = typeof(WrapPanel), ControlWidth = 470, ItemWidth = 140)]
    public CompareElement CompareElements
    {
        get => _CompareElements;
        set
        {
            // Any flag combination, including 0, is stored as given.
            _CompareElements = value;
            RaisePropertyChanged();
        }
    }

    [PropertyExtension(IsGroup = true, Header = "{OptionCalcHash}")]
    public bool GroupText5 { get; set; } = default!;

    /// <summary>
    /// Defaults to HashMethod.NA, which Reset restores; the backing field is _Hash while the
    /// property is named HashArgorithm.
    /// </summary>
    private HashMethod _Hash = HashMethod.NA;
    [PropertyExtension(IsMember = true, Header = "{OptionHashArgo}", Content = "{OptionHashArgoContent}", HeaderWidth = 150, Description = "{OptionHashArgoDescription}")]
    public HashMethod HashArgorithm
    {
        get => _Hash;
        set
        {
            _Hash = value;
            RaisePropertyChanged();
        }
    }

    [PropertyExtension(IsGroup = true, Header = "{OptionDigitalSignature}")]
    public bool GroupText6 { get; set; } = default!;
    /// <summary>
    /// Signature checking is off by default.
    /// </summary>
    private bool _CheckDigitalSignature = false;
    [PropertyExtension(IsMember = true, Header = "{OptionDigitalSignature}", Content = "{OptionDigitalSignatureContent}", HeaderWidth = 150, Description = "{OptionDigitalSignatureDescription}")]
    public bool CheckDigitalSignature
    {
        get => _CheckDigitalSignature;
        set
        {
            _CheckDigitalSignature = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Each assignment goes through a setter, so PropertyChanged fires for all twelve options and
    /// InvalidCharacterArray is rebuilt from the default string.
    /// </summary>
    public override void Reset()
    {
        ThreadCount = 3;
        // Must stay identical to the _SearchFolderType initializer; the field initializers and
        // Reset are the two places that define defaults.
        SearchFolderType = SearchFolderType.Hidden 
                         | SearchFolderType.System 
                         | SearchFolderType.Archive 
                         | SearchFolderType.ReadOnly 
                         | SearchFolderType.Normal
                         | SearchFolderType.Encrypted 
                         | SearchFolderType.Compressed 
                         | SearchFolderType.Offline 
                         | SearchFolderType.NotContentIndexed 
                         | SearchFolderType.Pinned 
                         | SearchFolderType.Unpinned;
        SearchFileType = SearchFileType.Hidden
                         | SearchFileType.System
                         | SearchFileType.Archive
                         | SearchFileType.ReadOnly
                         | SearchFileType.Normal
                         | SearchFileType.Encrypted
                         | SearchFileType.Compressed
                         | SearchFileType.Offline
                         | SearchFileType.NotContentIndexed
                         | SearchFileType.Pinned
                         | SearchFileType.Unpinned;

        AnonymizeFolderName = false;
        AnonymizeFileName = false;

        CheckErrors = false;
        CascadeErrorFiles = false;
        MaxFileLength = 260;
        // Must match the _InvalidCharacters initializer character for character.
        InvalidCharacters = "~\"#%&*:<>?/\\{|}㉑㉒㉓㉔㉕㉖㉗㉘㉙㉚㉛㉜㉝㉞㉟㊱㊲㊳㊴㊵㊶㊷㊸㊹㊺㊻㊼㊽㊾㊿";

        // The same 0x76 combination as the _CompareElements initializer.
        CompareElements = CompareElement.Attributes | CompareElement.CreationTime | CompareElement.LastWriteTime | CompareElement.Size | CompareElement.Hash;
        HashArgorithm = HashMethod.NA;
        CheckDigitalSignature = false;
    }
}
