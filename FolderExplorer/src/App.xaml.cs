/*
 * Handles application startup: builds the main window, parses command-line arguments into a
 * CommandParameter, assigns it to the window only when arguments were given, then shows the
 * window.
 */
using System.CodeDom.Compiler;
using System.Windows;

namespace FolderExplorer
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var mainWindow = new MainWindow();

            if (e.Args.Length > 0)
            {
                CommandParameter param = new();

                for (int i = 0; i < e.Args.Length; i++)
                {
                    string arg = e.Args[i];
                    if (string.IsNullOrWhiteSpace(arg)) continue;

                    // Arguments without a leading slash are taken as a data path to open, and a
                    // later one replaces an earlier one, so "a b" opens b.
                    if (arg[0] == '/')
                    {
                        // A bare "/" is skipped.
                        if (arg.Length < 2) continue;
                        // /A takes no value; every other switch needs a next argument.
                        if (i + 1 >= e.Args.Length && arg[1] != 'A') break;

                        // Only the second character is checked, case-sensitively, so "/Foo" acts
                        // as /F and "/f" is ignored; an unknown switch consumes no value, so in
                        // "/X v" the v is treated as a path to open.
                        switch (arg[1])
                        {
                            case 'F':
                                // Advancing i here makes the loop skip the value just read.
                                i++;
                                param.SearchPath = e.Args[i];
                                param.IsKeepActive = true;
                                break;
                            case 'D':
                                i++;
                                param.SaveDataPath = e.Args[i];
                                break;
                            case 'O':
                                i++;
                                param.OpenDataPath = e.Args[i];
                                param.IsKeepActive = true;
                                break;
                            case 'A':
                                param.IsKeepActive = true;
                                break;
                        }
                    }
                    else
                    {
                        param.OpenDataPath = e.Args[i];
                        param.IsKeepActive = true;
                    }
                }

                mainWindow.Parameter = param;
            }

            mainWindow.Show();
        }
    }
}
