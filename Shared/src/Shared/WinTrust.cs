/*
 * Reports who signed a file by Authenticode. The enums mirror the DWORD option fields of the
 * Windows trust-verification structure, so each is backed by uint. GetSigner copies a file-info
 * record into unmanaged memory, points a trust-data record at it and asks WinVerifyTrust to check
 * the file without UI. Only when that check succeeds does it read the signing certificate from the
 * file and return its simple name. The unmanaged block is destroyed and freed on every exit path.
 */
namespace Shared
{
    internal enum WinTrustDataChoice : uint
    {
        /// <summary>
        /// 署名ファイルとそのハッシュ値を含む構造体へのポインターを格納します。
        /// </summary>
        File = 1,
        /// <summary>
        /// カタログファイルを含む構造体へのポインターを格納します。
        /// </summary>
        Catalog = 2,
        /// <summary>
        /// 未知の形式のオブジェクトを含む構造体へのポインターを格納します。
        /// </summary>
        Blob = 3,
        /// <summary>
        /// 署名を含む構造体へのポインターを格納します。
        /// </summary>
        Signer = 4,
        /// <summary>
        /// 証明書を含む構造体へのポインターを格納します。
        /// </summary>
        Certificate = 5
    }
    internal enum WinTrustDataStateAction : uint
    {
        /// <summary>
        /// 無視
        /// </summary>
        Ignore = 0,
        /// <summary>
        /// 署名を検証する
        /// </summary>
        Verify = 1,
        /// <summary>
        /// ハンドルを解放する
        /// </summary>
        Close = 2,
        /// <summary>
        /// 信頼の連鎖について情報を与える
        /// </summary>
        AutoCache = 3,
        /// <summary>
        /// 回収リストのキャッシュを解放する
        /// </summary>
        AutoCacheFlush = 4,
    }

    internal enum WinTrustDataUIChoice : uint
    {
        /// <summary>
        /// 信頼されているかどうかに関わらず、ユーザーインターフェイス (UI) を表示します
        /// </summary>
        All = 1,
        /// <summary>
        /// UI を表示しません
        /// </summary>
        None = 2,
        /// <summary>
        /// 信頼されていない場合に UI を表示します
        /// </summary>
        NoBad = 3,
        /// <summary>
        /// 信頼されている場合に UI を表示します
        /// </summary>
        NoGood = 4
    }

    /// <summary>
    /// UI の状態を指定します
    /// </summary>
    public enum WinTrustDataUIContext : uint
    {
        Execute = 0,
        Install = 1,
    }


    /// <summary>
    /// 証明書失効に関するオプションを指定します。
    /// </summary>
    internal enum WinTrustDataRevocationChecks : uint
    {
        /// <summary>
        /// 証明書の失効のチェックを行いません。
        /// </summary>
        None = 0,
        /// <summary>
        /// 信頼の連鎖全体が失効しているかどうかをチェックします。
        /// </summary>
        WholeChain = 1,
    }
}

namespace Shared
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Authenticode: the signer of a file whose signature WinVerifyTrust accepts.
    /// </summary>
    public static class WinTrust
    {
        // WINTRUST_ACTION_GENERIC_VERIFY_V2
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Unicode layout makes the path marshal as a wide-character string pointer, matching the
        /// file-info structure that WinVerifyTrust reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Field order and types must match the native trust-data structure exactly, since it is
        /// passed by reference as raw memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public WinTrustDataUIChoice dwUIChoice;
            public WinTrustDataRevocationChecks fdwRevocationChecks;
            public WinTrustDataChoice dwUnionChoice;
            public IntPtr pFile;
            public WinTrustDataStateAction dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public WinTrustDataUIContext dwUIContext;
        }

        /// <summary>
        /// Returns zero when the file's signature is trusted under the given action; the Guid is
        /// marshalled as a pointer to a GUID.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

        /// <summary>
        /// The signer's name (the certificate's simple name), or null when the file has no valid
        /// signature.
        /// </summary>
        public static string GetSigner(string fileFullName)
        {
            // cbStruct carries the marshalled size, which the API uses to recognise the
            // structure's layout.
            var fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf<WinTrustFileInfo>(), pcwszFilePath = fileFullName };
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf<WinTrustFileInfo>());
            try
            {
                // fDeleteOld is false because the freshly allocated block holds no earlier
                // structure to release.
                Marshal.StructureToPtr(fileInfo, pFile, false);
                // The Ignore state action keeps no verification state, so no second call with
                // Close is needed; all other fields stay zero.
                var data = new WinTrustData
                {
                    cbStruct = (uint)Marshal.SizeOf<WinTrustData>(),
                    dwUIChoice = WinTrustDataUIChoice.None,
                    fdwRevocationChecks = WinTrustDataRevocationChecks.None,
                    dwUnionChoice = WinTrustDataChoice.File,
                    pFile = pFile,
                    dwStateAction = WinTrustDataStateAction.Ignore,
                };
                // Any nonzero status, such as for an unsigned or altered file, yields null before
                // any certificate is read.
                if (WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, ref data) != 0)
                {
                    return null;
                }
#pragma warning disable SYSLIB0057
                using var certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(fileFullName));
#pragma warning restore SYSLIB0057
                // Passing false selects the subject's name rather than the issuer's.
                return certificate.GetNameInfo(X509NameType.SimpleName, false);
            }
            finally
            {
                // DestroyStructure releases the path string marshalled into the block before the
                // block itself is freed; this runs on every return.
                Marshal.DestroyStructure<WinTrustFileInfo>(pFile);
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
