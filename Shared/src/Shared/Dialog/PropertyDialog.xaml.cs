/*
 * Window that edits the object set as ItemSource through its property control and closes on OK,
 * Cancel or Reset commands. The constructor makes the window its own DataContext and prepares the
 * application's directories before the XAML loads. On Loaded, the title comes from the header on
 * the item type's PropertyExtensionAttribute. Both command handlers strip a fixed prefix from the
 * string command parameter and parse the rest into PropertyCommand. The item must be a
 * BindableObject; OK is enabled only while it reports IsDirty.
 */
using Shared.Control;
using Shared.Core;
using Shared.Resources;
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Extension;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace Shared.Dialog
{
    using Properties = Shared.Resources.Properties;

    /// <summary>
    /// PropertyDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class PropertyDialog : Window
    {
        #region Command

        public static RoutedCommand ParseCommand = new RoutedCommand("ParseCommand", typeof(PropertyDialog));

        /// <summary>
        /// Length of the "PropertyCommand" prefix plus one separator character, which is 16. A
        /// parameter such as "PropertyCommand.OK" leaves "OK" after Substring(16).
        /// </summary>
        private readonly int CommandLen = "PropertyCommand".Length + 1;

        private enum PropertyCommand
        {
            OK,
            Cancel,
            Reset,
        }
        #endregion

        public string FileName { get; set; }

        public object ItemSource
        {
            get { return propertyControl?.ItemSource; }
            set
            {
                // Assigns only when the reference differs, so setting the same object again does
                // nothing.
                if (propertyControl?.ItemSource != value)
                {
                    propertyControl.ItemSource = value;
                }
            }
        }

        public Converter.DoubleToTextConverter doubleToTextConverter = new Converter.DoubleToTextConverter();
        public Converter.IntToTextConverter intToTextConverter = new Converter.IntToTextConverter();
        public Converter.PointToTextConverter pointToTextConverter = new Converter.PointToTextConverter();

        public class FlagContainer
        {
            public string Name { get; set; }
            public int Flag { get; set; }
            public PropertyInfo Property { get; set; }
            public object Container { get; set; }
        }

        private Colors.ColorItem[] defaultColorItems = Colors.DefaultColors;

        public PropertyDialog()
            : base()
        {
            // Bindings in the XAML resolve against this window, e.g. FileName and the converter
            // fields.
            this.DataContext = this;
            FileName = null;

            // Directories are derived from the entry assembly, so the target must be set before
            // PrepareDirectories runs.
            Directories.SetTargetApplication(Assembly.GetEntryAssembly());
            Directories.PrepareDirectories();

            Loaded += OnLoaded;
            InitializeComponent();
        }

        /// <summary>
        /// Fits the DispatcherOperationCallback shape: it ends the nested DispatcherFrame passed in
        /// as obj by clearing its Continue flag.
        /// </summary>
        private object ExitFrames(object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            return null;
        }
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The attribute is read from ItemSource's runtime type, so ItemSource must be set
            // before the window loads. With no attribute or an empty header, the title from the
            // XAML stays.
            var item = (PropertyExtensionAttribute)Attribute.GetCustomAttribute(ItemSource.GetType(), typeof(PropertyExtensionAttribute));
            if (!string.IsNullOrEmpty(item?.Header))
            {
                Title = Properties.GetString(item?.Header);
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            PropertyCommand commandType;
            var obj = (BindableObject)ItemSource;
            // Returning without setting CanExecute keeps the command disabled when there is no
            // parameter or no item.
            if (e.Parameter is null || obj is null)
                return;
            // Parsing ignores case, so "PropertyCommand.cancel" also maps to Cancel. An unknown
            // name leaves the command disabled.
            if (!Enum.TryParse((e.Parameter as String).Substring(CommandLen), true, out commandType))
                return;

            switch (commandType)
            {
                case PropertyCommand.Reset:
                    e.CanExecute = true;
                    break;
                case PropertyCommand.OK:
                    // OK stays disabled until the item has changes, so an untouched dialog can
                    // only be cancelled or reset.
                    if (obj.IsDirty)
                        e.CanExecute = true;
                    break;
                case PropertyCommand.Cancel:
                    e.CanExecute = true;
                    break;
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PropertyCommand commandType;
            var obj = (BindableObject)ItemSource;

            // Runs only for a command that CanExecute enabled, which required both a parameter and
            // an item.
            if (!Enum.TryParse((e.Parameter as String).Substring(CommandLen), true, out commandType))
                return;

            switch (commandType)
            {
                case PropertyCommand.Reset:
                    obj.Reset();
                    break;
                case PropertyCommand.OK:
                    // True is the value ShowDialog hands back to the caller; Cancel hands back
                    // false.
                    DialogResult = true;
                    Close();
                    break;
                case PropertyCommand.Cancel:
                    DialogResult = false;
                    Close();
                    break;
            }
        }
    }
}
