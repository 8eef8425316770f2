// Hand-written Win32 types that PInvoke.cs uses (its generator is not available here):
// only the members PInvoke.cs calls.
namespace Windows.Win32.Foundation
{
    /// <summary>
    /// Win32 BOOL is a 4-byte int in which any nonzero value means true. The constructor stores 1
    /// for true, and the conversion back tests only for nonzero, so a native value such as 2 still
    /// reads as true.
    /// </summary>
    public readonly struct BOOL
    {
        public readonly int Value;
        public BOOL(bool value) => Value = value ? 1 : 0;
        public static implicit operator bool(BOOL value) => value.Value != 0;
        public static implicit operator BOOL(bool value) => new BOOL(value);
    }

    /// <summary>
    /// Single-field readonly wrappers like this one keep the raw handle's size and layout, so they
    /// pass to and from native calls by value.
    /// </summary>
    public readonly struct HMODULE
    {
        public readonly nint Value;
        public HMODULE(nint value) => Value = value;
    }

    public readonly struct HINSTANCE
    {
        public readonly nint Value;
        public HINSTANCE(nint value) => Value = value;
        /// <summary>
        /// Explicit, so a plain number becomes an instance handle only through a visible cast.
        /// </summary>
        public static explicit operator HINSTANCE(nint value) => new HINSTANCE(value);
    }

    /// <summary>
    /// Holds a pointer to null-terminated UTF-16 text without owning it. The memory must stay fixed
    /// and alive for as long as the value is in use.
    /// </summary>
    public readonly unsafe struct PCWSTR
    {
        public readonly char* Value;
        public PCWSTR(char* value) => Value = value;
        public static implicit operator PCWSTR(char* value) => new PCWSTR(value);
    }

    public readonly struct LRESULT
    {
        public readonly nint Value;
        public LRESULT(nint value) => Value = value;
    }

    /// <summary>
    /// As in Win32, WPARAM is unsigned while LPARAM and LRESULT are signed, and all three are
    /// pointer-sized.
    /// </summary>
    public readonly struct WPARAM
    {
        public readonly nuint Value;
        public WPARAM(nuint value) => Value = value;
    }

    public readonly struct LPARAM
    {
        public readonly nint Value;
        public LPARAM(nint value) => Value = value;
    }

    public readonly struct HWND
    {
        public readonly nint Value;
        public HWND(nint value) => Value = value;
    }

    /// <summary>
    /// Same field order as User32.Rect, so the two share one memory layout.
    /// </summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}

namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>
    /// Like User32.MONITORINFOEX but without the device name; cbSize must still be set before use.
    /// </summary>
    public struct MONITORINFO
    {
        public uint cbSize;
        public global::Windows.Win32.Foundation.RECT rcMonitor;
        public global::Windows.Win32.Foundation.RECT rcWork;
        public uint dwFlags;
    }

    /// <summary>
    /// Winapi selects the platform's default calling convention for callbacks passed to native
    /// code.
    /// </summary>
    [global::System.Runtime.InteropServices.UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Winapi)]
    public unsafe delegate global::Windows.Win32.Foundation.BOOL MONITORENUMPROC(HMONITOR param0, HDC param1, global::Windows.Win32.Foundation.RECT* param2, global::Windows.Win32.Foundation.LPARAM param3);
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
    /// <summary>
    /// Has no named members, so hook kinds are given by casting numbers to this type.
    /// </summary>
    public enum WINDOWS_HOOK_ID
    {
    }

    [global::System.Runtime.InteropServices.UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Winapi)]
    public delegate global::Windows.Win32.Foundation.LRESULT HOOKPROC(int code, global::Windows.Win32.Foundation.WPARAM wParam, global::Windows.Win32.Foundation.LPARAM lParam);

    [global::System.Runtime.InteropServices.UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Winapi)]
    public delegate global::Windows.Win32.Foundation.BOOL WNDENUMPROC(global::Windows.Win32.Foundation.HWND param0, global::Windows.Win32.Foundation.LPARAM param1);
}

namespace Windows.Win32.System.StationsAndDesktops
{
    /// <summary>
    /// Also has no named members; flag values come from casts and combine bitwise.
    /// </summary>
    [global::System.Flags]
    public enum DESKTOP_CONTROL_FLAGS : uint
    {
    }
}

namespace Windows.Win32
{
    /// <summary>Owns a desktop handle and closes it with CloseDesktop.</summary>
    public class CloseDesktopSafeHandle : global::System.Runtime.InteropServices.SafeHandle
    {
        /// <summary>
        /// 0 is passed to the base as the invalid value, so IsInvalid holds for a 0 handle and
        /// ReleaseHandle is then skipped. With ownsHandle false, this wrapper never closes the
        /// handle.
        /// </summary>
        public CloseDesktopSafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(0, ownsHandle) => SetHandle(preexistingHandle);
        public override bool IsInvalid => handle == 0;
        /// <summary>
        /// Runs at most once, on Dispose or finalization, after casting the stored handle to the
        /// type CloseDesktop takes. Its result reports whether the release succeeded.
        /// </summary>
        protected override bool ReleaseHandle() => PInvoke.CloseDesktop((global::Windows.Win32.System.StationsAndDesktops.HDESK)handle);
    }

    /// <summary>Owns a window station handle and closes it with CloseWindowStation.</summary>
    public class CloseWindowStationSafeHandle : global::System.Runtime.InteropServices.SafeHandle
    {
        public CloseWindowStationSafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(0, ownsHandle) => SetHandle(preexistingHandle);
        public override bool IsInvalid => handle == 0;
        protected override bool ReleaseHandle() => PInvoke.CloseWindowStation((global::Windows.Win32.System.StationsAndDesktops.HWINSTA)handle);
    }

    /// <summary>Owns a hook handle and removes the hook with UnhookWindowsHookEx.</summary>
    public class UnhookWindowsHookExSafeHandle : global::System.Runtime.InteropServices.SafeHandle
    {
        /// <summary>
        /// A hook whose wrapper is never disposed stays installed until finalization removes it.
        /// </summary>
        public UnhookWindowsHookExSafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(0, ownsHandle) => SetHandle(preexistingHandle);
        public override bool IsInvalid => handle == 0;
        protected override bool ReleaseHandle() => PInvoke.UnhookWindowsHookEx((global::Windows.Win32.UI.WindowsAndMessaging.HHOOK)handle);
    }
}
