/*
 * Types the hook handle that SetWindowsHookEx returns and that UnhookWindowsHookEx and
 * CallNextHookEx take. The struct is a bare pointer with value semantics: copying it neither
 * duplicates nor retains the hook. Passing any copy to UnhookWindowsHookEx removes the hook, after
 * which every copy is stale.
 */
namespace Windows.Win32.UI.WindowsAndMessaging
{
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    public readonly struct HHOOK : global::System.IEquatable<global::Windows.Win32.UI.WindowsAndMessaging.HHOOK>
    {
        public readonly unsafe void* Value;

        public unsafe HHOOK(void* value)
        {
            Value = value;
        }

        public unsafe HHOOK(nint value)
                : this((void*)value)
        {
        }

        /// <summary>
        /// Null is the zero address, which SetWindowsHookEx returns when it fails, so check IsNull
        /// on a raw result before using it.
        /// </summary>
        public static global::Windows.Win32.UI.WindowsAndMessaging.HHOOK Null => default;

        public unsafe bool IsNull => Value == null;

        public static unsafe implicit operator void*(global::Windows.Win32.UI.WindowsAndMessaging.HHOOK value) => value.Value;

        public static unsafe explicit operator global::Windows.Win32.UI.WindowsAndMessaging.HHOOK(void* value) => new global::Windows.Win32.UI.WindowsAndMessaging.HHOOK(value);

        public static unsafe bool operator ==(global::Windows.Win32.UI.WindowsAndMessaging.HHOOK left, global::Windows.Win32.UI.WindowsAndMessaging.HHOOK right) => left.Value == right.Value;

        public static bool operator !=(global::Windows.Win32.UI.WindowsAndMessaging.HHOOK left, global::Windows.Win32.UI.WindowsAndMessaging.HHOOK right) => !(left == right);

        public unsafe bool Equals(global::Windows.Win32.UI.WindowsAndMessaging.HHOOK other)
            => Value == other.Value;

        public override bool Equals(object? obj)
            => obj is global::Windows.Win32.UI.WindowsAndMessaging.HHOOK other && Equals(other);

        /// <summary>
        /// Because the hash drops the upper 32 bits of the address, it works for dictionaries but
        /// can't serve as an identifier on its own.
        /// </summary>
        public override unsafe int GetHashCode()
            => unchecked((int)Value);

        public override unsafe string ToString()
            => $"0x{(nuint)Value:x}";

        public static unsafe implicit operator global::System.IntPtr(global::Windows.Win32.UI.WindowsAndMessaging.HHOOK value)
        {
            return new global::System.IntPtr(value.Value);
        }

        /// <summary>
        /// Explicit because any IntPtr would be accepted. PInvoke uses it to turn a SafeHandle's
        /// DangerousGetHandle result, or a zero IntPtr, into an HHOOK for CallNextHookEx.
        /// </summary>
        public static unsafe explicit operator global::Windows.Win32.UI.WindowsAndMessaging.HHOOK(global::System.IntPtr value)
        {
            return new global::Windows.Win32.UI.WindowsAndMessaging.HHOOK(value.ToPointer());
        }

        public static unsafe explicit operator global::Windows.Win32.UI.WindowsAndMessaging.HHOOK(nuint value)
        {
            return new global::Windows.Win32.UI.WindowsAndMessaging.HHOOK(value.ToPointer());
        }
    }
}
