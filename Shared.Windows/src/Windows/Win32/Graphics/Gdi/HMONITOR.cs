/*
 * Holds a display-monitor pointer as a typed value, the kind EnumDisplayMonitors reports and
 * GetMonitorInfo takes. The struct copies freely and owns nothing. Comparison, hashing and
 * formatting all work from the stored address. The conversions let callers move between this type
 * and IntPtr, nint, nuint or void* without changing any bits.
 */
namespace Windows.Win32.Graphics.Gdi
{
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    public readonly struct HMONITOR : global::System.IEquatable<global::Windows.Win32.Graphics.Gdi.HMONITOR>
    {
        public readonly unsafe void* Value;

        public unsafe HMONITOR(void* value)
        {
            Value = value;
        }

        public unsafe HMONITOR(nint value)
                : this((void*)value)
        {
        }

        /// <summary>
        /// This is default(HMONITOR), whose Value is null. IsNull is true for it and for any handle
        /// built from zero.
        /// </summary>
        public static global::Windows.Win32.Graphics.Gdi.HMONITOR Null => default;

        public unsafe bool IsNull => Value == null;

        public static unsafe implicit operator void*(global::Windows.Win32.Graphics.Gdi.HMONITOR value) => value.Value;

        public static unsafe explicit operator global::Windows.Win32.Graphics.Gdi.HMONITOR(void* value) => new global::Windows.Win32.Graphics.Gdi.HMONITOR(value);

        public static unsafe bool operator ==(global::Windows.Win32.Graphics.Gdi.HMONITOR left, global::Windows.Win32.Graphics.Gdi.HMONITOR right) => left.Value == right.Value;

        public static bool operator !=(global::Windows.Win32.Graphics.Gdi.HMONITOR left, global::Windows.Win32.Graphics.Gdi.HMONITOR right) => !(left == right);

        public unsafe bool Equals(global::Windows.Win32.Graphics.Gdi.HMONITOR other)
            => Value == other.Value;

        public override bool Equals(object? obj)
            => obj is global::Windows.Win32.Graphics.Gdi.HMONITOR other && Equals(other);

        /// <summary>
        /// Only the low 32 bits of the address feed the hash, so different monitors can share a
        /// bucket; Equals still tells them apart.
        /// </summary>
        public override unsafe int GetHashCode()
            => unchecked((int)Value);

        public override unsafe string ToString()
            => $"0x{(nuint)Value:x}";

        public static unsafe implicit operator global::System.IntPtr(global::Windows.Win32.Graphics.Gdi.HMONITOR value)
        {
            return new global::System.IntPtr(value.Value);
        }

        public static unsafe explicit operator global::Windows.Win32.Graphics.Gdi.HMONITOR(global::System.IntPtr value)
        {
            return new global::Windows.Win32.Graphics.Gdi.HMONITOR(value.ToPointer());
        }

        /// <summary>
        /// nuint input goes through ToPointer, so the bit pattern is kept exactly. No range check
        /// applies, since both types are pointer-sized.
        /// </summary>
        public static unsafe explicit operator global::Windows.Win32.Graphics.Gdi.HMONITOR(nuint value)
        {
            return new global::Windows.Win32.Graphics.Gdi.HMONITOR(value.ToPointer());
        }
    }
}
