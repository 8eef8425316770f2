/*
 * Turns file extensions into readable type names. A sorted list acts as a cache. It is filled on
 * first use from an embedded CSV for the current culture, or from a default CSV if none matches.
 * GetApplicationName holds a lock while it looks up that cache. On a miss it asks GetDescription,
 * which searches HKEY_CLASSES_ROOT in the Windows registry. It stores the answer, so later lookups
 * of the same extension skip the registry.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System;
using System.Linq;

namespace FolderExplorer
{
    /// <summary>
    /// ファイルの拡張子と説明の一覧を作るクラス
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// Ordinal comparison makes key order and equality independent of culture and
        /// case-sensitive, which is why lookups use a lower-cased key.
        /// </summary>
        internal class StrCompare : IComparer<string>
        {
            public int Compare(string? x, string? y)
            {
                return string.Compare(x, y, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// 拡張子と説明のリスト
        /// </summary>
        private static SortedList<string, string> AppNameList = new SortedList<string, string>(new StrCompare());

        /// <summary>
        /// リストをロックするオブジェクト
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// リストを作る
        /// </summary>
        private static void LoadList()
        {
            // Loads only once, while the list is empty. The caller holds lockObject, so two first
            // calls cannot both load the list.
            if (AppNameList.Count == 0)
            {
                Stream? stream;
                var assembly = Assembly.GetExecutingAssembly();
                var cultureInfo = Thread.CurrentThread.CurrentCulture;
                string defaultListPath = "FolderExplorer.Resources.ExtensionList.csv";
                // The culture name is lower-cased, so culture "ja-JP" looks for
                // "FolderExplorer.Resources.ExtensionList-ja-jp.csv".
                string listPath = "FolderExplorer.Resources.ExtensionList-" + cultureInfo.ToString().ToLower() + ".csv";
                // マニフェストリソースストリームを取得する
                stream = assembly.GetManifestResourceStream(listPath);
                if (stream == null)
                {
                    stream = assembly.GetManifestResourceStream(defaultListPath);
                }

                using (StreamReader sr = new StreamReader(stream!))
                {
                    // Splitting on CR and LF separately leaves an empty string between each CRLF
                    // pair; the whitespace test below skips those.
                    char[] lineSeparators = { '\r', '\n' };
                    char[] splitter = { ',' };

                    foreach (var f in sr.ReadToEnd().Split(lineSeparators))
                    {
                        if (!string.IsNullOrWhiteSpace(f))
                        {
                            // Each line is "extension,description", and the key gets a leading
                            // dot; "txt,Text Document" stores ".txt". Later columns are ignored,
                            // and the first line for an extension wins.
                            string[] sp = f.Split(splitter);
                            string key = "." + sp[0];

                            if (!AppNameList.ContainsKey(key))
                            {
                                AppNameList.Add(key, sp[1]);
                            }

                        }
                    }
                }

                stream!.Dispose();

            }
        }

        /// <summary>
        /// 拡張子ファイルを開くアプリケーションの名前を調べる
        /// </summary>
        /// <param name="extension">拡張子</param>
        /// <returns>リストにある名前、無いときはレジストリから読んだ説明</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetApplicationName(string extension)
        {
            // Lower-casing lets ".TXT" and ".txt" share one cache entry, while GetDescription
            // still receives the caller's casing.
            string key = extension.ToLower();

            // One lock covers loading, lookup, the registry read and insertion, so the shared
            // SortedList is never changed by two threads at once.
            lock (lockObject)
            {
                //リストに空のとき
                LoadList();

                //リストにあるとき
                if (AppNameList.ContainsKey(key))
                {
                    return AppNameList[key];
                }
                else
                {
                    //リストに無いとき
                    string appname = GetDescription(extension);
                    // An empty extension is not cached, so each such call goes back to the
                    // registry.
                    if (!string.IsNullOrEmpty(extension))
                    {
                        //リストに作成
                        AppNameList.Add(key, appname);
                    }
                    return appname;
                }
            }
        }

        /// <summary>
        /// レジストリから説明を読む
        /// </summary>
        /// <param name="regKey">レジストリパス</param>
        /// <returns>説明、ないときはnull</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static string? ReadDefaultValue(string regKey)
        {
            // Opened read-only; null comes back when the key is missing or its default value is
            // not a string.
            using (var key = Registry.ClassesRoot.OpenSubKey(regKey, false))
            {
                if (key is not null)
                {
                    return key.GetValue("") as string;
                }

                return null;
            }
        }

        /// <summary>
        /// 拡張子からファイルの説明を見つける
        /// </summary>
        /// <param name="ext">拡張子</param>
        /// <returns>ファイルの説明</returns>
        /// <remarks>
        /// 次の順番で探す：
        /// 拡張子キーの"."を含むサブキーから、
        /// openwithprogidsから、
        /// 拡張子+"file"のキーから。
        /// 見つからないときは拡張子+" file"を返す。
        /// openwithprogidsに値が無いときは""を返す。
        /// </remarks>
        public static string GetDescription(string ext)
        {
            string result = "";

            // Strips one leading dot, so ".txt" and "txt" both become "txt"; a lone "." is left
            // unchanged.
            if (ext.StartsWith(".") && ext.Length > 1)
            {
                ext = ext.Substring(1);
            }

            using (var extensionKey = Registry.ClassesRoot.OpenSubKey("." + ext, false))
            {
                if (extensionKey != null)
                {
                    // Subkey names containing a dot are looked up as top-level class keys, and the
                    // first non-empty default value found ends the search.
                    foreach (var key in extensionKey.GetSubKeyNames())
                    {
                        if (key.Contains("."))
                        {
                            result = ReadDefaultValue(key)!;
                            if (!string.IsNullOrEmpty(result))
                            {
                                break;
                            }
                        }
                    }

                    // When OpenWithProgids has values, the first one that has a description
                    // replaces any description found above. When it exists with no values, the
                    // method returns "" without the later fallbacks.
                    using (var progIdsKey = extensionKey.OpenSubKey("OpenWithProgids"))
                    {
                        if (progIdsKey != null)
                        {
                            var appNameArray = progIdsKey.GetValueNames();
                            if ((appNameArray == null) || (appNameArray.Length == 0))
                            {
                                return ("");
                            }

                            foreach (var name in appNameArray)
                            {
                                var description = ReadDefaultValue(name);
                                if (!string.IsNullOrEmpty(description))
                                {
                                    result = description;
                                    break;
                                }
                            }
                        }
                    }

                }
            }

            // The fallbacks run in order: the default value of the "<ext>file" key, such as
            // "txtfile", then the literal text "txt file".
            if (string.IsNullOrEmpty(result))
            {
                result = ReadDefaultValue(ext + "file")!;
            }

            if (string.IsNullOrEmpty(result))
            {
                result = ext + " file";
            }

            return result;
        }
    }
}
