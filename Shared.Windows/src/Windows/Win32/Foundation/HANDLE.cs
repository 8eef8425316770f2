/*
 * Wraps a raw kernel object pointer in its own value type, so it can't be mixed up with other
 * handle kinds but is still pointer-sized when passed to native calls. Conversions to and from
 * void*, IntPtr, nint and nuint move the pointer unchanged. Equality, hashing and text are all
 * derived from that one address.
 */
namespace Windows.Win32.Foundation
{
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    public readonly struct HANDLE : global::System.IEquatable<global::Windows.Win32.Foundation.HANDLE>
    {
        /// <summary>
        /// This field is the only state. default leaves it null, and that is the value Null and
        /// IsNull test for.
        /// </summary>
        public readonly unsafe void* Value;

        public unsafe HANDLE(void* value)
        {
            Value = value;
        }

        public unsafe HANDLE(nint value)
                : this((void*)value)
        {
        }

        public static global::Windows.Win32.Foundation.HANDLE Null => default;

        public unsafe bool IsNull => Value == null;

        public static unsafe implicit operator void*(global::Windows.Win32.Foundation.HANDLE value) => value.Value;

        public static unsafe explicit operator global::Windows.Win32.Foundation.HANDLE(void* value) => new global::Windows.Win32.Foundation.HANDLE(value);

        public static unsafe bool operator ==(global::Windows.Win32.Foundation.HANDLE left, global::Windows.Win32.Foundation.HANDLE right) => left.Value == right.Value;

        public static bool operator !=(global::Windows.Win32.Foundation.HANDLE left, global::Windows.Win32.Foundation.HANDLE right) => !(left == right);

        public unsafe bool Equals(global::Windows.Win32.Foundation.HANDLE other)
            => Value == other.Value;

        public override bool Equals(object? obj)
            => obj is global::Windows.Win32.Foundation.HANDLE other && Equals(other);

        /// <summary>
        /// The address is cut to its low 32 bits, so in a 64-bit process 0x1_0000_0010 and 0x10
        /// both hash to 16. Equality still compares the full address.
        /// </summary>
        public override unsafe int GetHashCode()
            => unchecked((int)Value);

        /// <summary>
        /// Prints lowercase hex with no padding: an address of 0x2A0 prints as 0x2a0, and Null
        /// prints as 0x0.
        /// </summary>
        public override unsafe string ToString()
            => $"0x{(nuint)Value:x}";

        public static unsafe implicit operator global::System.IntPtr(global::Windows.Win32.Foundation.HANDLE value)
        {
            return new global::System.IntPtr(value.Value);
        }

        public static unsafe explicit operator global::Windows.Win32.Foundation.HANDLE(global::System.IntPtr value)
        {
            return new global::Windows.Win32.Foundation.HANDLE(value.ToPointer());
        }

        public static unsafe explicit operator global::Windows.Win32.Foundation.HANDLE(nuint value)
        {
            return new global::Windows.Win32.Foundation.HANDLE(value.ToPointer());
        }

    }
}
