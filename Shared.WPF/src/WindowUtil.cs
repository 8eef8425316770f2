/*
 * Saves and restores a WPF window's placement, its pane splitter positions and an optional caller
 * options object as JSON files in the user's local application data. The constructor subscribes to
 * the window's events. SourceInitialized restores the saved state once, and Closing writes it
 * back. Activated moves a window that is off-screen onto the first monitor's work area. Monitor
 * bounds and DPI scales sit in a static list shared by all instances, which the constructor fills
 * through MonitorEnum.
 */
using Shared.Windows.Win32;
using Shared.WPF.Controls;
using Shared.WPF.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using static Shared.Windows.Win32.User32;
using static System.Windows.Window;

namespace Shared.WPF
{
    public class WindowUtil
    {
        /// <summary>
        /// Built from the entry assembly's company and simple name, giving
        /// LocalAppData\Company\App.
        /// </summary>
        public static string LocalApplicationDirectory => $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\{CompanyName}\\{ApplicationName}";
        public static string LocalConfigDirectory => $"{LocalApplicationDirectory}" + "\\Config";
        private WindowPropertyModel _propertyModel;
        /// <summary>
        /// Options object owned by the caller. It is saved to a separate file by its runtime type,
        /// and null turns off the options file entirely.
        /// </summary>
        private dynamic _propertyModelEx;
        private Window _window;
        private System.Windows.Controls.UserControl _paneControl;
        /// <summary>
        /// Guards the restore so it runs on the first SourceInitialized only.
        /// </summary>
        private bool _isInitialized = false;

        static Assembly _assembly = null;
        /// <summary>
        /// Static, so every WindowUtil instance reads and adds to the same monitor list.
        /// </summary>
        static List<MonitorInfoWithHandle> _monitorInfos = new List<MonitorInfoWithHandle>();

        /// <summary>
        /// EnumDisplayMonitors callback. It returns true so the enumeration goes on to the next
        /// monitor. A monitor is only recorded when GetDpiForMonitor returns 0; its scale is
        /// dpi/96, so 144 dpi gives 1.5.
        /// </summary>
        static bool MonitorEnum(IntPtr hMonitor, IntPtr hdcMonitor, ref User32.Rect lprcMonitor, IntPtr dwData)
        {
            MONITORINFOEX monitorInfo = new MONITORINFOEX();
            // cbSize has to hold the struct's size before GetMonitorInfo fills it in.
            monitorInfo.cbSize = (uint)Marshal.SizeOf(monitorInfo);
            GetMonitorInfo(hMonitor, ref monitorInfo);

            if (GetDpiForMonitor(hMonitor, 0, out uint dpiX, out uint dpiY) == 0)
            {
                var scaleX = dpiX / 96.0f;
                var scaleY = dpiY / 96.0f;
                _monitorInfos.Add(new MonitorInfoWithHandle(hMonitor, scaleX, scaleY, monitorInfo));
            }

            return true;
        }

        /// <summary>
        /// Returns the shared list itself, so a change by the caller is seen by every instance.
        /// </summary>
        public static List<MonitorInfoWithHandle> GetMonitorInformation()
        {
            return _monitorInfos;
        }

        /// <summary>
        /// Each of the four edge tests passes if any monitor satisfies it, and it need not be the
        /// same monitor. With monitors at 0..1920 and 1920..3840, a rectangle from 1000 to 2500
        /// passes its left edge on the first monitor and its right edge on the second, so the
        /// result is true. An empty list gives false.
        /// </summary>
        public static bool IntersectMonitor(User32.Rect rc)
        {
            var result_left = false;
            var result_top = false;
            var result_right = false;
            var result_bottom = false;

            foreach (var item in _monitorInfos)
            {
                if (rc.Left >= item.MonitorInfo.rcMonitor.Left)
                {
                    result_left = true;
                }
                if (rc.Top >= item.MonitorInfo.rcMonitor.Top)
                {
                    result_top = true;
                }
                if (rc.Right <= item.MonitorInfo.rcMonitor.Right)
                {
                    result_right = true;
                }
                if (rc.Bottom <= item.MonitorInfo.rcMonitor.Bottom)
                {
                    result_bottom = true;
                }
            }
            if (result_left & result_top & result_right & result_bottom)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Example: for monitors at 0..1920 and 1920..3840, a rectangle from 2000 to 2500 gives 1,
        /// and one spanning 1000 to 2500 fits neither, so index reaches Count and the result is -1.
        /// </summary>
        public static int GetMonitorIndex(User32.Rect rc)
        {
            var index = 0;
            foreach (var item in _monitorInfos)
            {
                // The first monitor that holds the whole rectangle is the one.
                if (rc.Left >= item.MonitorInfo.rcMonitor.Left && rc.Top >= item.MonitorInfo.rcMonitor.Top &&
                    rc.Right <= item.MonitorInfo.rcMonitor.Right && rc.Bottom <= item.MonitorInfo.rcMonitor.Bottom)
                {
                    break;
                }
                index++;
            }
            if (_monitorInfos.Count == index)
            {
                return -1;
            }
            else
            {
                return index;
            }
        }

        /// <summary>
        /// The file name is completed in the constructor by appending the window's ToString() text,
        /// so each window gets its own file.
        /// </summary>
        string _propertyFile = LocalConfigDirectory + "\\WindowProperties";
        string _propertyFileEx = LocalConfigDirectory + "\\WindowPropertiesEx";
        /// <summary>
        /// Must run before the window raises SourceInitialized, or the restore handler never runs.
        /// The saved state is applied to the window and pane control passed in here.
        /// </summary>
        public WindowUtil(Window window, System.Windows.Controls.UserControl paneControl, object options)
        {
            User32.EnumDisplayMonitors(System.IntPtr.Zero, System.IntPtr.Zero, new MonitorEnumProc(MonitorEnum), System.IntPtr.Zero);
            _propertyModel = new WindowPropertyModel();
            _propertyModelEx = options;
            _paneControl = paneControl;
            _window = window;
            _propertyFile += window.ToString();
            _propertyFileEx += window.ToString();
            _window.Closing += Window_Closing;
            _window.Loaded += Window_Loaded;
            _window.Activated += Window_Activated;
            _window.SourceInitialized += Window_SourceInitialized;
        }
        /// <summary>
        /// When no properties file exists, nothing is restored, not even the options, and the
        /// window keeps its own defaults. The placement is set before WindowState, so a maximized
        /// window keeps the saved normal bounds to restore to.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
            }
            else
            {
                return;
            }
            if (File.Exists(this._propertyFile))
            {
                string json = File.ReadAllText(_propertyFile);
                _propertyModel = JsonSerializer.Deserialize<WindowPropertyModel>(json);
                _window.Top = _propertyModel.Top;
                _window.Left = _propertyModel.Left;
                _window.Width = _propertyModel.Width;
                _window.Height = _propertyModel.Height;
                _window.WindowState = _propertyModel.WindowState;
                // The pane control's runtime type picks the restore path. PaneControl takes four
                // splitter positions, and the two- and three-pane controls take the position
                // array.
                if (_paneControl != null)
                {
                    if (_paneControl is Controls.PaneControl)
                    {
                        ((PaneControl)_paneControl).MiddleLeftVerticalSplitterPos = _propertyModel.MiddleLeftVerticalSplitterPos;
                        ((PaneControl)_paneControl).MiddleRightVerticalSplitterPos = _propertyModel.MiddleRightVerticalSplitterPos;
                        ((PaneControl)_paneControl).UpperHorizontalSplitterPos = _propertyModel.UpperHorizontalSplitterPos;
                        ((PaneControl)_paneControl).LowerHorizontalSplitterPos = _propertyModel.LowerHorizontalSplitterPos;
                    }
                    else if (_paneControl is Controls.TwoPaneControl)
                    {
                        ((TwoPaneControl)_paneControl).ImportPosition(_propertyModel?.HolizontalPaneControlPositions);
                    }
                    else if (_paneControl is Controls.ThreePaneControl)
                    {
                        ((ThreePaneControl)_paneControl).ImportPosition(_propertyModel?.HolizontalPaneControlPositions);
                    }
                }
                else
                {
                    // Without a pane control, the sender's simple type name picks the same restore
                    // paths.
                    if (sender.GetType().Name == "PaneControl")
                    {
                        ((PaneControl)sender).MiddleLeftVerticalSplitterPos = _propertyModel.MiddleLeftVerticalSplitterPos;
                        ((PaneControl)sender).MiddleRightVerticalSplitterPos = _propertyModel.MiddleRightVerticalSplitterPos;
                        ((PaneControl)sender).UpperHorizontalSplitterPos = _propertyModel.UpperHorizontalSplitterPos;
                        ((PaneControl)sender).LowerHorizontalSplitterPos = _propertyModel.LowerHorizontalSplitterPos;
                    }
                    if (sender.GetType().Name == "TwoPaneControl")
                    {
                        ((TwoPaneControl)sender).ImportPosition(_propertyModel?.HolizontalPaneControlPositions);
                    }
                    if (sender.GetType().Name == "ThreePaneControl")
                    {
                        ((ThreePaneControl)sender).ImportPosition(_propertyModel?.HolizontalPaneControlPositions);
                    }
                }
                // Saved options, when there are any, are copied into the caller's own non-null
                // options, so the caller's later changes are the ones saved at close.
                if (_propertyModelEx != null && File.Exists(_propertyFileEx))
                {
                    string text = File.ReadAllText(_propertyFileEx);
                    object options = _propertyModelEx;
                    var saved = JsonSerializer.Deserialize(text, options.GetType());
                    // Only public properties that can be both read and written are copied. If the
                    // file holds Color=Red and the caller's object has Color=Blue, Color becomes
                    // Red on that same object.
                    foreach (var p in options.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite))
                        p.SetValue(options, p.GetValue(saved));
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Builds the window's screen rectangle from its position and rendered size, truncating
        /// each edge to an integer. If IntersectMonitor rejects it, the window is resized to fill
        /// the work area of the first monitor in the shared list.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            User32.Rect rc;
            rc.Left = (int)_window.Left;
            rc.Top = (int)_window.Top;
            rc.Right = (int)(_window.Left + _window.ActualWidth);
            rc.Bottom = (int)(_window.Top + _window.ActualHeight);
            if (!IntersectMonitor(rc))
            {
                _window.Left = _monitorInfos[0].MonitorInfo.rcWork.Left;
                _window.Top = _monitorInfos[0].MonitorInfo.rcWork.Top;
                _window.Width = _monitorInfos[0].MonitorInfo.rcWork.Right - _monitorInfos[0].MonitorInfo.rcWork.Left;
                _window.Height = _monitorInfos[0].MonitorInfo.rcWork.Bottom - _monitorInfos[0].MonitorInfo.rcWork.Top;
            }
        }

        /// <summary>
        /// Creates the config directory if needed, copies the current placement and pane positions
        /// into the model, and overwrites both JSON files.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!Directory.Exists(LocalConfigDirectory))
            {
                _ = Directory.CreateDirectory(LocalConfigDirectory);
            }
            _propertyModel.Left = _window.Left;
            _propertyModel.Top = _window.Top;
            _propertyModel.Width = _window.Width;
            _propertyModel.Height = _window.Height;
            _propertyModel.WindowState = _window.WindowState;
            if (_paneControl != null)
            {
                if (_paneControl is Controls.PaneControl)
                {
                    _propertyModel.MiddleLeftVerticalSplitterPos = ((PaneControl)_paneControl).MiddleLeftVerticalSplitterPos;
                    _propertyModel.MiddleRightVerticalSplitterPos = ((PaneControl)_paneControl).MiddleRightVerticalSplitterPos;
                    _propertyModel.UpperHorizontalSplitterPos = ((PaneControl)_paneControl).UpperHorizontalSplitterPos;
                    _propertyModel.LowerHorizontalSplitterPos = ((PaneControl)_paneControl).LowerHorizontalSplitterPos;
                }
                else if (_paneControl is Controls.TwoPaneControl)
                {
                    // Two- and three-pane controls share the position array that the restore path
                    // passes to ImportPosition.
                    _propertyModel.HolizontalPaneControlPositions = ((TwoPaneControl)_paneControl).ExportPosition();
                }
                else if (_paneControl is Controls.ThreePaneControl)
                {
                    _propertyModel.HolizontalPaneControlPositions = ((ThreePaneControl)_paneControl).ExportPosition();
                }
            }

            var text = JsonSerializer.Serialize(_propertyModel);
            File.WriteAllText(_propertyFile, text);


            if (_propertyModelEx != null)
            {
                // Serialize is called on a dynamic value, so the overload is bound to the runtime
                // type and that type's properties are written.
                string json = JsonSerializer.Serialize(_propertyModelEx);
                File.WriteAllText(_propertyFileEx, json);
            }
        }

        /// <summary>
        /// Read from the file version info of the entry assembly, or of _assembly when set, and
        /// cached. A null or blank result is looked up again on the next read.
        /// </summary>
        public static string CompanyName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_companyname))
                {
                    Assembly assembly;
                    if (_assembly == null)
                    {
                        assembly = Assembly.GetEntryAssembly();
                    }
                    else
                    {
                        assembly = _assembly;
                    }
                    _companyname = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).CompanyName;
                }
                return _companyname;
            }
        }
        static string _companyname = null;

        public static string ApplicationName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_applicationname))
                {
                    Assembly assembly;
                    if (_assembly == null)
                    {
                        assembly = Assembly.GetEntryAssembly();
                    }
                    else
                    {
                        assembly = _assembly;
                    }
                    // Takes the part of the assembly's full name before the first comma, which is
                    // its simple name.
                    _applicationname = assembly?.FullName.Split(',')[0];
                }
                return _applicationname;
            }
        }
        static string _applicationname = null;

    }
}
