using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Extension
{
    /// <summary>
    /// JSON文字列とオブジェクトとの変換を行い、ファイルにも保存できる拡張メソッドクラス
    /// </summary>
    public static class ObjectExtensionJson
    {
        /// <summary>
        /// オブジェクトをJSON文字列に変換
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>json文字列</returns>
        public static string Serialize(this object obj)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All
            };

            return JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, settings);
        }

        /// <summary>
        /// オブジェクトをJSON文字列に変換しを、ファイルに保存
        /// </summary>
        /// <typeparam name="T">変換するオブジェクトのタイプ</typeparam>
        /// <param name="obj">オブジェクト</param>
        /// <param name="file">ファイル名</param>
        public static void SaveEx<T>(this T obj, string file)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All
            };

            var json = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, settings);
            var stream = new StreamWriter(file, false, Encoding.Unicode);

            stream.Write(json);
            stream.Close();
            stream.Dispose();
        }
        /// <summary>
        /// オブジェクトをJSON文字列に変換しを、ファイルに保存
        /// </summary>
        /// <typeparam name="T">変換するオブジェクトのタイプ</typeparam>
        /// <param name="obj">オブジェクト</param>
        /// <param name="file">ファイル名</param>
        public static void Save<T>(this T obj, string file)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };
            var json = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, settings);
            var stream = new StreamWriter(file, false, Encoding.Unicode);
            stream.Write(json);

            stream.Close();
            stream.Dispose();
        }
        /// <summary>
        /// JSONファイルから読み込んで、オブジェクトに変換（ファイルが存在しなければnull）
        /// </summary>
        /// <param name="file">JSONファイル名</param>
        /// <returns> オブジェクト</returns>
        public static object? Load(string file)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                SerializationBinder = new ProgramTypesBinder()
            };

            if (File.Exists(file))
            {
                var stream = new StreamReader(file, Encoding.Unicode);
                var json = stream.ReadToEnd();
                stream.Close();
                stream.Dispose();
                return JsonConvert.DeserializeObject(json, settings);
            }
            return null;
        }
        
        /// <summary>
        /// JSON文字列をオブジェクトにデシリアライズする
        /// </summary>
        /// <typeparam name="T">オブジェクトのタイプ</typeparam>
        /// <param name="message">json文字列</param>
        /// <returns>オブジェクト</returns>
        public static T? Deserialize<T>(string message)
        {
            var obj = (T)JsonConvert.DeserializeObject(message, typeof(T));
            return obj;
        }

        /// <summary>
        /// XLSXかxlsをオブジェクト（DTO）のList変換する拡張メソッド
        /// </summary>
        /// <typeparam name="T">変更先構造体</typeparam>
        /// <param name="obj">拡張対象のオブジェクト</param>
        /// <param name="filename">ファイル名（extension xlsx or xls）</param>
        /// <param name="sheet">シート名：null or blank の場合は先頭のシート</param>
        /// <param name="memberPairT">メンバーペア</param>
        /// <returns>変換した List < T > 構造体</returns>
        public static List<T> ImportFromExcelFile<T>(this object obj,
            string filename, string? sheet,
            List<MemberPair> memberPairT)
        {
            return ObjectExtensionXlsx.ImportFromExcelFile<T>(obj, filename, sheet, memberPairT);
        }

        /// <summary>
        /// Binds a type name from a file only to a type of the program's own folder, a value type or
        /// string of the base library, or a list or array of those, so a file names no other type.
        /// </summary>
        private sealed class ProgramTypesBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
        {
            public override Type BindToType(string? assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                return IsAllowed(type) ? type : throw new JsonSerializationException($"Type '{typeName}' is not allowed.");
            }

            private static bool IsAllowed(Type type) =>
                type.IsArray ? IsAllowed(type.GetElementType()!) :
                type.IsGenericType && type.Namespace == "System.Collections.Generic" ? type.GetGenericArguments().All(IsAllowed) :
                type.Assembly == typeof(object).Assembly ? type.IsValueType || type == typeof(string) :
                Path.GetDirectoryName(type.Assembly.Location) == Path.GetDirectoryName(AppContext.BaseDirectory);
        }
    }
}
