/*
 * Gives desktop pointers their own value type, returned by OpenDesktop and GetThreadDesktop and
 * accepted by SetThreadDesktop and CloseDesktop. Nothing here closes the desktop: the struct is a
 * bare address, and its lifetime is managed outside it.
 */
namespace Windows.Win32.System.StationsAndDesktops
{
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    public readonly struct HDESK : global::System.IEquatable<global::Windows.Win32.System.StationsAndDesktops.HDESK>
    {
        public readonly unsafe void* Value;

        public unsafe HDESK(void* value)
        {
            Value = value;
        }

        public unsafe HDESK(nint value)
                : this((void*)value)
        {
        }

        public static global::Windows.Win32.System.StationsAndDesktops.HDESK Null => default;

        /// <summary>
        /// True only for the zero address, which OpenDesktop returns when it fails.
        /// </summary>
        public unsafe bool IsNull => Value == null;

        public static unsafe implicit operator void*(HDESK value) => value.Value;

        public static unsafe explicit operator HDESK(void* value) => new HDESK(value);

        public static unsafe bool operator ==(HDESK left, HDESK right) => left.Value == right.Value;

        public static bool operator !=(HDESK left, HDESK right) => !(left == right);

        public unsafe bool Equals(HDESK other)
            => Value == other.Value;

        public override bool Equals(object? obj)
            => obj is global::Windows.Win32.System.StationsAndDesktops.HDESK other && Equals(other);

        public override unsafe int GetHashCode()
            => unchecked((int)Value);

        public override unsafe string ToString()
            => $"0x{(nuint)Value:x}";

        /// <summary>
        /// Because this is implicit, a desktop result can be cast to nint and handed to a
        /// safe-handle constructor, as the OpenDesktop overload does.
        /// </summary>
        public static unsafe implicit operator global::System.IntPtr(global::Windows.Win32.System.StationsAndDesktops.HDESK value)
        {
            return new global::System.IntPtr(value.Value);
        }

        /// <summary>
        /// Used when a SafeHandle's raw IntPtr is turned back into a typed handle, as
        /// SetThreadDesktop does with DangerousGetHandle. The address passes through unchanged.
        /// </summary>
        public static unsafe explicit operator global::Windows.Win32.System.StationsAndDesktops.HDESK(global::System.IntPtr value)
        {
            return new HDESK(value.ToPointer());
        }

        public static unsafe explicit operator global::Windows.Win32.System.StationsAndDesktops.HDESK(nuint value)
        {
            return new HDESK(value.ToPointer());
        }

    }
}
