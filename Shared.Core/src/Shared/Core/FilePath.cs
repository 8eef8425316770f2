/*
 * Holds a file location as three parts (folder, base name, extension) and joins them with a
 * backslash and a dot. It can also split a full path string at its last backslash and its last
 * dot.
 */
namespace Shared.Core
{
    public class FilePath
    {
        private string _path = "";
        private string _name = "";
        private string _extension = "";
        public string FileName
        {
            get => _name;
            set => _name = value;
        }
        public string FileExtension
        {
            get => _extension;
            set => _extension = value;
        }
        public string Path
        {
            get => _path;
            set => _path = value;
        }
        public string FullPath
        {
            get
            {
                // With an empty folder, name "a" and extension "txt" this returns "a.txt"; an
                // empty extension still leaves a trailing dot, as in "a.".
                if (string.IsNullOrEmpty(_path)) return _name + "." + _extension;
                return _path + "\\" + _name + "." + _extension;
            }
            set
            {
                // A value with no backslash is ignored and leaves all parts unchanged.
                // "C:\d\r.tar.gz" gives Path "C:\d", then name "r.tar" and extension "gz".
                if (value.Contains('\\'))
                {
                    var index = value.LastIndexOf('\\');
                    Path = value.Substring(0, index);
                    FileFullName = value.Substring(index + 1);
                }
            }
        }
        public string FileFullName
        {
            get
            {
                return _name + "." + _extension;
            }
            set
            {
                // A value with no dot is ignored, so a name without an extension cannot be set
                // through this property.
                if (value.Contains('.'))
                {
                    var index = value.LastIndexOf('.');
                    _name = value.Substring(0, index);
                    _extension = value.Substring(index + 1);
                }
            }
        }
    }
}
