/*
 * Holds a status bar with two grid panes from its markup. SetDefault puts one text block in the
 * left pane and a right-aligned one in the right pane. Left and Right read and write the text of
 * those blocks, and LeftPane and RightPane expose the grids so callers can place other content in
 * them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Shared.WPF.Controls
{
    /// <summary>
    /// StatusbarControl.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusbarControl : UserControl
    {
        public event RoutedEventHandler ToolbarClick { add { base.AddHandler(ClickEvent, value); } remove { base.RemoveHandler(ClickEvent, value); } }
        public static RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("ClickEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(StatusbarControl));

        /// <summary>
        /// Both text blocks exist from construction, so Left and Right can be set before
        /// SetDefault, but the text is shown only once SetDefault adds the blocks to the panes.
        /// </summary>
        private TextBlock textBlockLeft = new TextBlock();
        private TextBlock textBlockRight = new TextBlock();

        public StatusbarControl()
        {
            InitializeComponent();
        }

        public void SetDefault()
        {
            leftPane.Children.Add(textBlockLeft);
            textBlockRight.HorizontalAlignment = HorizontalAlignment.Right;
            rightPane.Children.Add(textBlockRight);
        }

        public string Left
        {
            get { return textBlockLeft.Text; }
            set { textBlockLeft.Text = value; }
        }

        public string Right
        {
            get { return textBlockRight.Text; }
            set { textBlockRight.Text = value; }
        }

        public Grid LeftPane
        {
            get { return leftPane; }
        }
        public Grid RightPane
        {
            get { return rightPane; }
        }
    }
}
