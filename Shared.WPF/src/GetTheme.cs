/*
 * Loads a named XAML resource dictionary from the Themes folder of the Shared.WPF assembly and
 * keeps the last one loaded in a static field.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Shared.WPF
{
    public static class GetTheme
    {
        private static ResourceDictionary resourceDictionary;
        /// <summary>
        /// The theme name becomes the file name, so "Dark" reads
        /// "/Shared.WPF;component/Themes/Dark.xaml". When the stream comes back null, the method
        /// returns null and the cached dictionary keeps its old value.
        /// </summary>
        public static ResourceDictionary FindTheme(string theme)
        {
            var styleInfo = System.Windows.Application.GetResourceStream(new Uri($"/Shared.WPF;component/Themes/{theme}.xaml", UriKind.Relative));
            var reader = new XamlReader();
            if (styleInfo != null)
            {
                var parserContext = new ParserContext
                {
                    XamlTypeMapper = new XamlTypeMapper(Array.Empty<string>()),
                };

                // Maps the clr-namespace:Shared.WPF prefix to this assembly so theme XAML can
                // refer to its types.
                parserContext.XamlTypeMapper.AddMappingProcessingInstruction("clr-namespace:Shared.WPF", "Shared.WPF", "Shared.WPF");

                // The default and "x" namespaces are registered so the XAML parses the standard
                // WPF and XAML markup.
                parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                resourceDictionary = reader.LoadAsync(styleInfo.Stream, parserContext) as ResourceDictionary;
                return resourceDictionary;
            }
            return null;

        }
        /// <summary>
        /// Returns the dictionary from the last FindTheme call that found its stream, or null
        /// before that.
        /// </summary>
        public static ResourceDictionary LoadedResourceDictionary { get { return resourceDictionary; } }
    }
}
