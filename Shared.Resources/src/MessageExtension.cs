using System.Windows.Markup;
using System.Xml.Linq;

namespace Shared.Resources
{
    /// <summary>
    /// XAML markup extension {res:Message ...} giving a display string:
    /// <list type="bullet">
    /// <item>{res:Message '{}{Key}', Namespace.Resources}: Key from that string resource;</item>
    /// <item>{res:Message '{}{Key}', LocalizationFileName=Name.xml}: Key from that embedded XML file;</item>
    /// <item>{res:Message Namespace.Resources.Key}: Key from that string resource.</item>
    /// </list>
    /// Text that is not a key in braces is shown as it is.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class MessageExtension : MarkupExtension
    {
        public MessageExtension(string key)
        {
            Key = key;
        }

        public MessageExtension(string key, string resource)
        {
            Key = key;
            Resource = resource;
        }

        public string Key { get; set; }

        public string Resource { get; set; }

        /// <summary>
        /// Manifest resource name of an XML file in this assembly with &lt;Message Key="..."&gt;text&lt;/Message&gt; entries.
        /// </summary>
        public string LocalizationFileName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (LocalizationFileName != null)
            {
                return Properties.IsKey(Key) ? FromXml(LocalizationFileName, Key[1..^1]) ?? Key : Key;
            }
            if (Resource != null)
            {
                return Properties.IsKey(Key) ? Properties.FindResource(Resource).GetString(Key[1..^1]) ?? Key : Key;
            }
            int dot = Key.LastIndexOf('.');
            return dot > 0 ? Properties.FindResource(Key[..dot]).GetString(Key[(dot + 1)..]) ?? Key : Key;
        }

        private static string FromXml(string fileName, string key)
        {
            using var stream = typeof(MessageExtension).Assembly.GetManifestResourceStream(fileName);
            return stream == null ? null : XDocument.Load(stream).Root.Elements("Message")
                .FirstOrDefault(m => (string)m.Attribute("Key") == key)?.Value;
        }
    }
}
