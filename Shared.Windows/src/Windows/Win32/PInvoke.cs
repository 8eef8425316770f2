/*
 * Declares the kernel32 and user32 entry points used to switch window stations and desktops,
 * install and chain message hooks, enumerate thread windows and display monitors, and release the
 * matching handles. The raw externs take the typed handle structs. The managed overloads beside
 * them either pin a string or struct with fixed before calling through, or take a SafeHandle, add
 * a reference to it for the length of the native call and release that reference in finally.
 * Overloads that return SafeHandle wrappers pass true for handles the caller must close and false
 * for handles borrowed from the process or a thread.
 */
namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    public static class PInvoke
    {
    /// <summary>
    /// With SetLastError, the caller can read the Win32 error through Marshal.GetLastWin32Error
    /// when the BOOL is false. The System32 search path limits where the DLL is loaded from. The
    /// call returns nonzero when the module's reference count was decremented.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.1.2600")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", ExactSpelling = true, EntryPoint = "FreeLibrary", SetLastError = true)]
    public static extern global::Windows.Win32.Foundation.BOOL FreeLibrary(global::Windows.Win32.Foundation.HMODULE hLibModule);

    /// <summary>
    /// Takes the raw HANDLE struct. Nothing here tracks whether the value was already closed, so
    /// keeping track of that is the caller's job.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", ExactSpelling = true, EntryPoint = "CloseHandle", SetLastError = true)]
    public static extern global::Windows.Win32.Foundation.BOOL CloseHandle(global::Windows.Win32.Foundation.HANDLE hObject);

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "CloseDesktop", SetLastError = true)]
    public static extern global::Windows.Win32.Foundation.BOOL CloseDesktop(global::Windows.Win32.System.StationsAndDesktops.HDESK hDesktop);

    /// <summary>
    /// Moves the calling thread onto another desktop. Windows refuses if the thread already has
    /// windows or hooks on its current desktop; the BOOL is then false and the last error is
    /// recorded.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "SetThreadDesktop", SetLastError = true)]
    public static extern global::Windows.Win32.Foundation.BOOL SetThreadDesktop(global::Windows.Win32.System.StationsAndDesktops.HDESK hDesktop);

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static global::Windows.Win32.Foundation.BOOL SetThreadDesktop(global::System.Runtime.InteropServices.SafeHandle hDesktop)
    {
        // Records whether DangerousAddRef succeeded, so that finally releases only a reference
        // this call actually took.
        bool hDesktop_addref = false;
        try
        {
            global::Windows.Win32.System.StationsAndDesktops.HDESK __hDesktop_local;
            if (hDesktop is not null)
            {
                // The added reference stops another thread from closing the handle between reading
                // its raw value and the end of the native call.
                hDesktop.DangerousAddRef(ref hDesktop_addref);
                __hDesktop_local = (global::Windows.Win32.System.StationsAndDesktops.HDESK)hDesktop.DangerousGetHandle();
            }
            else
            {
                // The throw happens inside the try while hDesktop_addref is still false, so
                // finally releases nothing.
                throw new global::System.ArgumentNullException(nameof(hDesktop));
            }

            return PInvoke.SetThreadDesktop(__hDesktop_local);
        }
        finally
        {
            if (hDesktop_addref)
            {
                hDesktop!.DangerousRelease();
            }
        }
    }

    /// <summary>
    /// The raw form takes a PCWSTR that must point at a null-terminated UTF-16 name; dwFlags and
    /// fInherit go to the system unchanged.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "OpenDesktopW", SetLastError = true)]
    public static extern global::Windows.Win32.System.StationsAndDesktops.HDESK OpenDesktop(global::Windows.Win32.Foundation.PCWSTR lpszDesktop, global::Windows.Win32.System.StationsAndDesktops.DESKTOP_CONTROL_FLAGS dwFlags, global::Windows.Win32.Foundation.BOOL fInherit, uint dwDesiredAccess);

    /// <summary>
    /// fixed pins the string and yields a pointer to its UTF-16 characters, which the W entry point
    /// expects; a null string gives a null pointer. The wrapper is created with ownsHandle true, so
    /// its release runs when it is disposed. A failed open, which returns null, is still wrapped,
    /// with the value zero, so check the wrapper before using it.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static unsafe global::Windows.Win32.CloseDesktopSafeHandle OpenDesktop(string lpszDesktop, global::Windows.Win32.System.StationsAndDesktops.DESKTOP_CONTROL_FLAGS dwFlags, global::Windows.Win32.Foundation.BOOL fInherit, uint dwDesiredAccess)
    {
        fixed (char* lpszDesktop2 = lpszDesktop)
            return new global::Windows.Win32.CloseDesktopSafeHandle((nint)PInvoke.OpenDesktop(lpszDesktop2, dwFlags, fInherit, dwDesiredAccess), true);
    }

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "CloseWindowStation", SetLastError = true)]
    public static extern global::Windows.Win32.Foundation.BOOL CloseWindowStation(global::Windows.Win32.System.StationsAndDesktops.HWINSTA hWinSta);

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "GetProcessWindowStation", SetLastError = true)]
    public static extern global::Windows.Win32.System.StationsAndDesktops.HWINSTA GetProcessWindowStation();

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static global::Windows.Win32.CloseWindowStationSafeHandle GetProcessWindowStation_SafeHandle()
    {
        // The process's own station handle must never be closed, so the wrapper does not own it.
        return new global::Windows.Win32.CloseWindowStationSafeHandle((nint)PInvoke.GetProcessWindowStation(), false);
    }

    /// <summary>
    /// The wide-character variant. dwDesiredAccess is a raw access mask, passed through as given.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "OpenWindowStationW", SetLastError = true)]
    public static extern global::Windows.Win32.System.StationsAndDesktops.HWINSTA OpenWindowStation(global::Windows.Win32.Foundation.PCWSTR lpszWinSta, global::Windows.Win32.Foundation.BOOL fInherit, uint dwDesiredAccess);

    /// <summary>
    /// Uses the same pinning and ownership pattern as the OpenDesktop overload. A null result from
    /// the native call becomes a wrapper around zero, not an exception.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static unsafe global::Windows.Win32.CloseWindowStationSafeHandle OpenWindowStation(string lpszWinSta, global::Windows.Win32.Foundation.BOOL fInherit, uint dwDesiredAccess)
    {
        fixed (char* lpszWinSta2 = lpszWinSta)
            return new global::Windows.Win32.CloseWindowStationSafeHandle((nint)PInvoke.OpenWindowStation(lpszWinSta2, fInherit, dwDesiredAccess), true);
    }

    /// <summary>
    /// Changes the window station of the whole process. OpenDesktop resolves names in the calling
    /// process's station, so a desktop opened by name after this call is looked up in the new
    /// station.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "SetProcessWindowStation", SetLastError = true)]
    public static extern global::Windows.Win32.Foundation.BOOL SetProcessWindowStation(global::Windows.Win32.System.StationsAndDesktops.HWINSTA hWinSta);

    /// <summary>
    /// Mirrors the SetThreadDesktop overload: null throws ArgumentNullException; otherwise the
    /// handle is ref-counted for the call and released in finally.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static global::Windows.Win32.Foundation.BOOL SetProcessWindowStation(global::System.Runtime.InteropServices.SafeHandle hWinSta)
    {
        bool hWinSta_addref = false;
        try
        {
            global::Windows.Win32.System.StationsAndDesktops.HWINSTA __hWinSta_local;
            if (hWinSta is not null)
            {
                hWinSta.DangerousAddRef(ref hWinSta_addref);
                __hWinSta_local = (global::Windows.Win32.System.StationsAndDesktops.HWINSTA)hWinSta.DangerousGetHandle();
            }
            else
            {
                throw new global::System.ArgumentNullException(nameof(hWinSta));
            }

            return PInvoke.SetProcessWindowStation(__hWinSta_local);
        }
        finally
        {
            if (hWinSta_addref)
            {
                hWinSta!.DangerousRelease();
            }
        }
    }

    /// <summary>
    /// Returns the desktop assigned to the given thread, or zero on failure; no new handle is
    /// opened.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "GetThreadDesktop", SetLastError = true)]
    public static extern global::Windows.Win32.System.StationsAndDesktops.HDESK GetThreadDesktop(uint dwThreadId);

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static global::Windows.Win32.CloseDesktopSafeHandle GetThreadDesktop_SafeHandle(uint dwThreadId)
    {
        // The thread's desktop handle belongs to the thread, so the wrapper does not own it and
        // disposing it closes nothing.
        return new global::Windows.Win32.CloseDesktopSafeHandle((nint)PInvoke.GetThreadDesktop(dwThreadId), false);
    }

    /// <summary>
    /// Removes a hook by its raw HHOOK. It returns nonzero on success; on failure the error is
    /// captured because SetLastError is true.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "UnhookWindowsHookEx", SetLastError = true)]
    public static extern global::Windows.Win32.Foundation.BOOL UnhookWindowsHookEx(global::Windows.Win32.UI.WindowsAndMessaging.HHOOK hhk);

    /// <summary>
    /// lpfn is marshaled as a function pointer, and native code keeps only that pointer. The
    /// HOOKPROC delegate must therefore stay reachable for as long as the hook is installed, or the
    /// garbage collector may collect it while hook calls are still arriving.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "SetWindowsHookExW", SetLastError = true)]
    public static extern global::Windows.Win32.UI.WindowsAndMessaging.HHOOK SetWindowsHookEx(global::Windows.Win32.UI.WindowsAndMessaging.WINDOWS_HOOK_ID idHook, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] global::Windows.Win32.UI.WindowsAndMessaging.HOOKPROC lpfn, global::Windows.Win32.Foundation.HINSTANCE hmod, uint dwThreadId);

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static global::Windows.Win32.UnhookWindowsHookExSafeHandle SetWindowsHookEx(global::Windows.Win32.UI.WindowsAndMessaging.WINDOWS_HOOK_ID idHook, global::Windows.Win32.UI.WindowsAndMessaging.HOOKPROC lpfn, global::System.Runtime.InteropServices.SafeHandle hmod, uint dwThreadId)
    {
        bool hmod_addref = false;
        try
        {
            // A null SafeHandle becomes a zero HINSTANCE instead of throwing, unlike
            // SetThreadDesktop. Zero is a valid hmod when the hook procedure is in the calling
            // process and the hook targets one of its threads.
            global::Windows.Win32.Foundation.HINSTANCE __hmod_local = hmod is not null
                ? (global::Windows.Win32.Foundation.HINSTANCE)hmod.DangerousGetHandle()
                : (global::Windows.Win32.Foundation.HINSTANCE)new global::System.IntPtr((nint)0);

            if (hmod is not null)
            {
                // The raw value was read above. The reference taken here keeps the module handle
                // open until the native call returns.
                hmod.DangerousAddRef(ref hmod_addref);
            }

            var __result = PInvoke.SetWindowsHookEx(idHook, lpfn, __hmod_local, dwThreadId);
            // The wrapper is created as owning, so its release runs on disposal. A failed install
            // still yields a wrapper, around zero.
            return new global::Windows.Win32.UnhookWindowsHookExSafeHandle((nint)__result, true);
        }
        finally
        {
            if (hmod_addref)
            {
                hmod!.DangerousRelease();
            }
        }
    }

    /// <summary>
    /// Has no SetLastError, so Marshal.GetLastWin32Error says nothing about this call. A hook
    /// procedure passes its arguments through here so that later hooks in the chain still see the
    /// event.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "CallNextHookEx")]
    public static extern global::Windows.Win32.Foundation.LRESULT CallNextHookEx(global::Windows.Win32.UI.WindowsAndMessaging.HHOOK hhk, int nCode, global::Windows.Win32.Foundation.WPARAM wParam, global::Windows.Win32.Foundation.LPARAM lParam);

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static global::Windows.Win32.Foundation.LRESULT CallNextHookEx(global::System.Runtime.InteropServices.SafeHandle hhk, int nCode, global::Windows.Win32.Foundation.WPARAM wParam, global::Windows.Win32.Foundation.LPARAM lParam)
    {
        bool hhk_addref = false;
        try
        {
            // A null SafeHandle sends a zero HHOOK instead of throwing, so callers that hold no
            // hook handle can still pass the event along.
            global::Windows.Win32.UI.WindowsAndMessaging.HHOOK __hhk_local = hhk is not null
                ? (global::Windows.Win32.UI.WindowsAndMessaging.HHOOK)hhk.DangerousGetHandle()
                : (global::Windows.Win32.UI.WindowsAndMessaging.HHOOK)new global::System.IntPtr((nint)0);

            if (hhk is not null)
            {
                hhk.DangerousAddRef(ref hhk_addref);
            }

            return PInvoke.CallNextHookEx(__hhk_local, nCode, wParam, lParam);
        }
        finally
        {
            if (hhk_addref)
            {
                hhk!.DangerousRelease();
            }
        }
    }

    /// <summary>
    /// Returns the ID of the thread that created the window, or zero on failure. When lpdwProcessId
    /// is not null, the owning process ID is also written there.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "GetWindowThreadProcessId")]
    public static extern unsafe uint GetWindowThreadProcessId(global::Windows.Win32.Foundation.HWND hWnd, [global::System.Runtime.InteropServices.OptionalAttribute] uint* lpdwProcessId);

    /// <summary>
    /// Calls lpfn once for each top-level window of the thread and passes lParam through unchanged.
    /// Enumeration stops when the callback returns FALSE. The delegate only has to stay alive for
    /// the duration of this call.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "EnumThreadWindows")]
    public static extern global::Windows.Win32.Foundation.BOOL EnumThreadWindows(uint dwThreadId, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] global::Windows.Win32.UI.WindowsAndMessaging.WNDENUMPROC lpfn, global::Windows.Win32.Foundation.LPARAM lParam);

    /// <summary>
    /// With a null hdc and a null lprcClip, every monitor of the virtual screen is reported, each
    /// with its HMONITOR and with dwData. Returning FALSE from the callback ends the enumeration
    /// early.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "EnumDisplayMonitors")]
    public static extern unsafe global::Windows.Win32.Foundation.BOOL EnumDisplayMonitors(global::Windows.Win32.Graphics.Gdi.HDC hdc, [global::System.Runtime.InteropServices.OptionalAttribute] global::Windows.Win32.Foundation.RECT* lprcClip, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] global::Windows.Win32.Graphics.Gdi.MONITORENUMPROC lpfnEnum, global::Windows.Win32.Foundation.LPARAM dwData);

    /// <summary>
    /// The caller must set lpmi-&gt;cbSize first; that size tells the function whether to fill a
    /// plain MONITORINFO or the larger extended form.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPathsAttribute(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", ExactSpelling = true, EntryPoint = "GetMonitorInfoW")]
    public static extern unsafe global::Windows.Win32.Foundation.BOOL GetMonitorInfo(global::Windows.Win32.Graphics.Gdi.HMONITOR hMonitor, global::Windows.Win32.Graphics.Gdi.MONITORINFO* lpmi);

    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    public static unsafe global::Windows.Win32.Foundation.BOOL GetMonitorInfo(global::Windows.Win32.Graphics.Gdi.HMONITOR hMonitor, ref global::Windows.Win32.Graphics.Gdi.MONITORINFO lpmi)
    {
        // Pins the caller's variable so the native write lands in it directly; the cbSize rule
        // above still applies.
        fixed (global::Windows.Win32.Graphics.Gdi.MONITORINFO* lpmi2 = &lpmi)
            return PInvoke.GetMonitorInfo(hMonitor, lpmi2);
    }
    }
}
