/*
 * Writes a list of objects as comma-separated text and reads such text back into new objects,
 * using reflection over properties of simple types. The writer emits an optional header row, then
 * one line per item with the properties in the order reflection returns them. The reader takes
 * column names from the header row, splits each line with a pattern that honours quoted fields,
 * and sets the property named at each header position after converting the text to that property's
 * type. The string overloads run the stream versions over a memory stream.
 */
using ClosedXML.Excel;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;


namespace System.Extension
{
    /// <summary>
    /// 拡張メソッドで、"List<T>"の列どリのT構造体をCSVの文字列に変換する
    /// </summary>
    public static class ListExtensionCsv
    {
        /// <summary>
        /// ”List<T>”のT構造体をCSV形式のデータに変換しstreamに書き込みます。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="hasHeader"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static long ConvertToCSV<T>(this List<T> items, bool hasHeader, Stream stream, Encoding encoding = null) where T : class
        {
            // -- default
            if (encoding == null)
            {
                // UTF-8 is the default for both writing and reading, so output and input match
                // when neither side passes an encoding.
                encoding = Encoding.UTF8;
            }

            // The writer is flushed but never disposed, so the caller's stream stays open
            // afterwards.
            StreamWriter sw = new StreamWriter(stream, encoding);
            bool isFirstColumn = true;

            // Only properties of these types become columns; any others, DateTimeOffset included,
            // are left out of the output.
            var props = typeof(T).GetProperties().Where(n =>
                n.PropertyType == typeof(string) ||
                n.PropertyType == typeof(bool) ||
                n.PropertyType == typeof(char) ||
                n.PropertyType == typeof(byte) ||
                n.PropertyType == typeof(decimal) ||
                n.PropertyType == typeof(int) ||
                n.PropertyType == typeof(double) ||
                n.PropertyType == typeof(DateTime) ||
                n.PropertyType == typeof(DateTime?)
                );

            if (hasHeader)
            {
                foreach (var prop in props)
                {
                    string name;
                    var columnAttribute = Attribute.GetCustomAttribute(prop, typeof(ColumnAttribute)) as ColumnAttribute;
                    // A ColumnAttribute with a non-empty Name supplies the header text; otherwise
                    // the property name is used.
                    if ((columnAttribute != null) && (!string.IsNullOrEmpty(columnAttribute?.Name)))
                    {
                        name = columnAttribute.Name;
                    }
                    else
                    {
                        name = prop.Name;
                    }

                    // The flag puts a comma before every column but the first.
                    if (!isFirstColumn)
                    {
                        sw.Write(",");
                    }
                    else
                    {

                        isFirstColumn = false;
                    }
                    sw.Write($"{name}");
                }

                sw.WriteLine();
            }


            isFirstColumn = true;
            foreach (var item in items)
            {
                // Reset for each item so that each line starts without a leading comma.
                isFirstColumn = true;
                foreach (var prop in props)
                {
                    if (!isFirstColumn)
                    {
                        sw.Write(",");
                    }
                    else
                    {

                        isFirstColumn = false;
                    }
                    var v = prop.GetValue(item);

                    if (prop.PropertyType == typeof(string))
                    {
                        // Strings are always quoted with inner quotes doubled, so He said "hi"
                        // becomes "He said ""hi""", and null becomes an empty quoted field.
                        sw.Write($"\"{v?.ToString().Replace("\"", "\"\"")}\"");
                    }
                    else
                    {
                        // Other values use their default formatting, so numbers and dates follow
                        // the current culture, and a null DateTime? leaves the field empty.
                        sw.Write($"{v}");
                    }

                }
                sw.WriteLine();
                // Flushing after each line pushes the text into the stream as it goes.
                sw.Flush();
            }
            sw.Flush();
            // Returns the length of the whole stream, which counts anything the stream held before
            // and requires a seekable stream.
            return stream.Length;
        }

        /// <summary>
        /// データーの書き込んだ文字列を戻します。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="hasHeader"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string ConvertToCSV<T>(this List<T> items, bool hasHeader, Encoding encoding = null) where T : class
        {
            // -- default
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                // The inner writer is left open, so the memory stream can still be rewound and
                // read here.
                items.ConvertToCSV<T>(hasHeader, ms, encoding);
                using (StreamReader sr = new StreamReader(ms, encoding))
                {
                    // The writer left the position at the end; the reader has read nothing yet, so
                    // rewinding here still takes effect.
                    ms.Position = 0;
                    var data = sr.ReadToEnd();
                    return data;
                }
            }
        }

        /// <summary>
        ///CSV形式のデータから"List<T>"のデーターを返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stream"></param>
        /// <param name="hasHeader"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static List<T> ConvertFromCSV<T>(Stream stream, bool hasHeader, Encoding encoding = null) where T : class
        {

            // -- default
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }


            string[] columns;
            // The reader is not disposed, which leaves the caller's stream open.
            StreamReader sr = new StreamReader(stream, encoding);
            IDictionary<string, Type> props = new Dictionary<string, Type>();
            List<string> headerColumns = new List<string>();
            List<T> items = new List<T>();

            IDictionary<int, string> headerIndex = new Dictionary<int, string>();
            int rowIndex = 0;
            int columnIndex = 0;

            // Unlike the writer, the reader also accepts DateTimeOffset and DateTimeOffset?
            // properties.
            var dataprops = (typeof(T).GetProperties().Where(n =>
                n.PropertyType == typeof(string) ||
                n.PropertyType == typeof(bool) ||
                n.PropertyType == typeof(char) ||
                n.PropertyType == typeof(byte) ||
                n.PropertyType == typeof(decimal) ||
                n.PropertyType == typeof(int) ||
                n.PropertyType == typeof(double) ||
                n.PropertyType == typeof(DateTimeOffset) ||
                n.PropertyType == typeof(DateTimeOffset?) ||
                n.PropertyType == typeof(DateTime) ||
                n.PropertyType == typeof(DateTime?)
                ));
            foreach (var prop in dataprops)
            {
                // -- 構造体の名前をキー、属性をTypeにして追加
                props.Add(prop.Name, prop.PropertyType);
            }
            if (hasHeader)
            {
                // -- 先頭行はヘーダー行であるからここで"headerIndex"に列の名前順をindexとして追加する。
                columnIndex = 0;
                var line = sr.ReadLine();
                if (line == null) { throw new Exception("No valid header data."); }
                // Quotes are removed and the line is split on every comma, so header names cannot
                // contain commas.
                var linePiece = line.Replace("\"", "").Split(',');
                foreach (var item in linePiece)
                {
                    headerColumns.Add(item);
                }
                rowIndex++;

            }

            while (true)
            {
                string line = sr.ReadLine();
                // The first empty line ends reading, so rows after a blank line are ignored.
                if (line == null || string.IsNullOrEmpty(line)) { break; }

                // A quoted field may hold commas, and "" stands for one quote.
                columns = Regex.Matches(line, "(?<=^|,)(?:\"((?:[^\"]|\"\")*)\"|([^,]*))")
                    .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("\"\"", "\"") : m.Groups[2].Value).ToArray();

                // T needs a public parameterless constructor.
                var t = Activator.CreateInstance(typeof(T));

                columnIndex = 0;


                // Fields are matched to properties only through headerColumns; a row with fewer
                // fields than header names throws IndexOutOfRangeException, and extra fields are
                // ignored.
                while (columnIndex < headerColumns.Count)
                {

                    // A header name must equal a property name exactly, case included; a name with
                    // no matching property makes First throw InvalidOperationException.
                    var prop = dataprops.First(c => c.Name == headerColumns[columnIndex]);

                    object? obj;
                    if (prop.PropertyType == typeof(string))
                    {
                        obj = columns[columnIndex];
                    }
                    else if (prop.PropertyType == typeof(double))
                    {
                        // double, DateTime and DateTimeOffset parse with the current culture, so
                        // text written by ConvertToCSV reads back under the same culture.
                        obj = double.Parse(columns[columnIndex]);
                    }
                    else if (prop.PropertyType == typeof(DateTime))
                    {
                        obj = DateTime.Parse(columns[columnIndex]);
                    }
                    else if (prop.PropertyType == typeof(DateTimeOffset))
                    {
                        obj = DateTimeOffset.Parse(columns[columnIndex]);
                    }
                    else
                    {
                        // Other types convert by their own type; an empty field gives null to a nullable one.
                        var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                        // An empty field for an int? property gives null, "42" for an int gives
                        // 42, and an empty field for a plain int makes ChangeType throw
                        // FormatException.
                        obj = type != prop.PropertyType && columns[columnIndex].Length == 0 ? null
                            : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(columns[columnIndex])
                            : Convert.ChangeType(columns[columnIndex], type);
                    }

                    prop.SetValue(t, obj, null);

                    columnIndex++;

                }

                items.Add((T)t);

            }

            return items;
        }

        /// <summary>
        ///CSV形式のデータから"List<T>"のデーターを返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="hasHeader"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static List<T> ConvertFromCSV<T>(string source, bool hasHeader, Encoding encoding = null) where T : class
        {
            // -- default
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }


            // The text is encoded into a memory stream with the same encoding, so the stream
            // reader decodes it unchanged.
            using (MemoryStream ms = new MemoryStream())
            {

                using (StreamWriter sw = new StreamWriter(ms, encoding))
                {
                    sw.Write(source);
                    sw.Flush();
                    // Rewinds after writing so that parsing starts at the first byte.
                    ms.Position = 0;

                    // The list is fully built before the using blocks close the stream.
                    var ret = ConvertFromCSV<T>(ms, hasHeader, encoding);
                    return ret;
                }
            }
        }
    }
}
