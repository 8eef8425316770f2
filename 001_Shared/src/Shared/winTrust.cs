namespace Shared
{
    /// <summary>
    /// Values match the Win32 WinVerifyTrust union choice constants and are passed as unsigned
    /// integers, so they must not be renumbered.
    /// </summary>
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
    /// <summary>
    /// A Verify call leaves state open; a later call with Close is needed to release it.
    /// </summary>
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

    /// <summary>
    /// Numbering starts at 1 to match the Win32 constants; zero is not a valid member.
    /// </summary>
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
        /// <summary>
        /// Explicit values are fixed by WinVerifyTrust; renumbering changes the meaning passed to
        /// it.
        /// </summary>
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
