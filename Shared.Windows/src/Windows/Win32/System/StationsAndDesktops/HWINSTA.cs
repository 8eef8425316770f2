/*
 * Represents a window-station pointer as a dedicated value type, used by OpenWindowStation,
 * GetProcessWindowStation, SetProcessWindowStation and CloseWindowStation. Each instance is a
 * plain copy of one address and owns nothing. Conversions to IntPtr are implicit, so results can
 * be wrapped in safe handles. Conversions back are explicit, so an untyped value can't become a
 * station handle by accident.
 */
namespace Windows.Win32.System.StationsAndDesktops
{
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    public readonly struct HWINSTA : global::System.IEquatable<global::Windows.Win32.System.StationsAndDesktops.HWINSTA>
    {
        public readonly unsafe void* Value;

        public unsafe HWINSTA(void* value)
        {
            Value = value;
        }

        /// <summary>
        /// The nint is treated as a pointer with no check, so negative or arbitrary integers are
        /// accepted as they are.
        /// </summary>
        public unsafe HWINSTA(nint value)
                : this((void*)value)
        {
        }

        public static global::Windows.Win32.System.StationsAndDesktops.HWINSTA Null => default;

        public unsafe bool IsNull => Value == null;

        public static unsafe implicit operator void*(global::Windows.Win32.System.StationsAndDesktops.HWINSTA value) => value.Value;

        public static unsafe explicit operator global::Windows.Win32.System.StationsAndDesktops.HWINSTA(void* value) => new global::Windows.Win32.System.StationsAndDesktops.HWINSTA(value);

        /// <summary>
        /// Tests handle identity, not whether two handles refer to the same station: two handles
        /// opened separately to one station are different values and compare unequal.
        /// </summary>
        public static unsafe bool operator ==(global::Windows.Win32.System.StationsAndDesktops.HWINSTA left, global::Windows.Win32.System.StationsAndDesktops.HWINSTA right) => left.Value == right.Value;

        public static bool operator !=(global::Windows.Win32.System.StationsAndDesktops.HWINSTA left, global::Windows.Win32.System.StationsAndDesktops.HWINSTA right) => !(left == right);

        public unsafe bool Equals(global::Windows.Win32.System.StationsAndDesktops.HWINSTA other)
            => Value == other.Value;

        public override bool Equals(object? obj)
            => obj is global::Windows.Win32.System.StationsAndDesktops.HWINSTA other && Equals(other);

        public override unsafe int GetHashCode()
            => unchecked((int)Value);

        /// <summary>
        /// Formats through nuint, so an address with the high bit set prints as unsigned hex rather
        /// than as a negative number.
        /// </summary>
        public override unsafe string ToString()
            => $"0x{(nuint)Value:x}";

        public static unsafe implicit operator global::System.IntPtr(global::Windows.Win32.System.StationsAndDesktops.HWINSTA value)
        {
            return new global::System.IntPtr(value.Value);
        }

        public static unsafe explicit operator global::Windows.Win32.System.StationsAndDesktops.HWINSTA(global::System.IntPtr value)
        {
            return new global::Windows.Win32.System.StationsAndDesktops.HWINSTA(value.ToPointer());
        }

        public static unsafe explicit operator global::Windows.Win32.System.StationsAndDesktops.HWINSTA(nuint value)
        {
            return new global::Windows.Win32.System.StationsAndDesktops.HWINSTA(value.ToPointer());
        }
    }
}
