/*
 * Wraps a GDI device-context pointer as its own value type, so native signatures can require a
 * device context and reject other handle kinds at compile time. Every member reads or rebuilds the
 * single Value pointer. Nothing here owns or releases the device context, so every copy of the
 * struct refers to the same one.
 */
namespace Windows.Win32.Graphics.Gdi
{
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    public readonly struct HDC : global::System.IEquatable<global::Windows.Win32.Graphics.Gdi.HDC>
    {
        public readonly unsafe void* Value;

        public unsafe HDC(void* value)
        {
            Value = value;
        }

        public unsafe HDC(nint value)
                : this((void*)value)
        {
        }

        public static global::Windows.Win32.Graphics.Gdi.HDC Null => default;

        public unsafe bool IsNull => Value == null;

        public static unsafe implicit operator void*(global::Windows.Win32.Graphics.Gdi.HDC value) => value.Value;

        /// <summary>
        /// Creating an HDC from a raw pointer or integer is explicit, while turning one back into
        /// void* or IntPtr is implicit, so wrapping an arbitrary value always needs a visible cast.
        /// </summary>
        public static unsafe explicit operator global::Windows.Win32.Graphics.Gdi.HDC(void* value) => new global::Windows.Win32.Graphics.Gdi.HDC(value);

        public static unsafe bool operator ==(global::Windows.Win32.Graphics.Gdi.HDC left, global::Windows.Win32.Graphics.Gdi.HDC right) => left.Value == right.Value;

        public static bool operator !=(global::Windows.Win32.Graphics.Gdi.HDC left, global::Windows.Win32.Graphics.Gdi.HDC right) => !(left == right);

        public unsafe bool Equals(global::Windows.Win32.Graphics.Gdi.HDC other)
            => Value == other.Value;

        /// <summary>
        /// A boxed handle of a different type never matches, even at the same address: a boxed
        /// HANDLE holding the same pointer returns false here.
        /// </summary>
        public override bool Equals(object? obj)
            => obj is global::Windows.Win32.Graphics.Gdi.HDC other && Equals(other);

        public override unsafe int GetHashCode()
            => unchecked((int)Value);

        public override unsafe string ToString()
            => $"0x{(nuint)Value:x}";

        public static unsafe implicit operator global::System.IntPtr(global::Windows.Win32.Graphics.Gdi.HDC value)
        {
            return new global::System.IntPtr(value.Value);
        }

        public static unsafe explicit operator global::Windows.Win32.Graphics.Gdi.HDC(global::System.IntPtr value)
        {
            return new global::Windows.Win32.Graphics.Gdi.HDC(value.ToPointer());
        }

        public static unsafe explicit operator global::Windows.Win32.Graphics.Gdi.HDC(nuint value)
        {
            return new global::Windows.Win32.Graphics.Gdi.HDC(value.ToPointer());
        }
    }
}
