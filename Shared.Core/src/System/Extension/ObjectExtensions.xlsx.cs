using ClosedXML.Excel;
using System.Reflection;
using System.Collections.Generic;

namespace System.Extension
{
    public static class ObjectExtensionXlsx
    {
        /// <summary>
        /// XLSXかxlsをオブジェクト（DTO）のList変換する拡張メソッド
        /// <para>
        /// ImportFromExcelFile<DtoProcScript>(SampleData.xlsx, "シート名", new List<MemberPair>() {
        ///            new MemberPair(){ Source = "プロジェクトID", Destination ="ProjectId"},
        ///            new MemberPair(){ Source = "工場", Destination ="Fab"},
        ///            new MemberPair(){ Source = "ショットID", Destination ="ShotId"},
        ///            new MemberPair(){ Source = "PM", Destination ="KeyPm"},
        ///            new MemberPair(){ Source = "DateTime", Destination ="ProcEndTime", Index= new List<int>(){2,4} },
        /// </para>
        /// </summary>
        /// <typeparam name="T">変更先構造体</typeparam>
        /// <param name="obj">拡張対象のオブジェクト</param>
        /// <param name="filename">ファイル名（extension xlsx or xls）</param>
        /// <param name="sheet">セル名："Sheet1" or "Sheet2", ...。null or blank の場合は"Sheet1"</param>
        /// <param name="memberPairT">メンバーペア "foo","bar"</param>
        /// <returns>変換した List < T > 構造体</returns>
        public static List<T> ImportFromExcelFile<T>(this object obj,
            string filename, string? sheet,
            List<MemberPair> memberPairT)
        {
            var memberPair = new List<MemberPair>();
            var objectList = new List<T>();


            // -- メンバペアリストをコピーする
            foreach (var p in memberPairT)
            {
                memberPair.Add(new MemberPair() { Source = p.Source, Destination = p.Destination });
            }
            memberPair.AddRange(memberPairT);
            // ------------

            using (var book = new XLWorkbook(filename))
            {

                IXLWorksheet? worksheet;

                // -- セル名がNull or Blanck なら"Sheet1"
                if (string.IsNullOrWhiteSpace(sheet))
                {
                    worksheet = book.Worksheet(1); // indexは1から
                }
                else
                {
                    worksheet = book.Worksheet(sheet);
                }
                // -- ( [A1] と [B1] を読み取らせると “ABC“と“123“が得られる。)
                var row = 1;
                var col = 1;
                object? key = worksheet.Cell(row, col).Value;
                if (!worksheet.Cell(row, col).Value.IsBlank)
                {
                    var membername = worksheet.Cell(row, col).Value;  // firsr member name
                }

                // -- 次行から属性値が入っていると仮定する
                row = 2;
                col = 1;
                while (!worksheet.Cell(row, 1).Value.IsBlank && !string.IsNullOrWhiteSpace(worksheet.Cell(row, 1).Value.ToString()))
                {
                    T p = (T)Activator.CreateInstance(typeof(T)); // object

                    foreach (var members in memberPair)
                    {
                        if (members.Index != null)
                        {
                            object? v = worksheet.Cell(row, members.Index[0]).Value.ToString();
                            if ((v is string) && (members.Index.Count == 2))
                            {
                                v = v.ToString() + " " + worksheet.Cell(row, members.Index[1]).Value.ToString();
                            }

                            var prop = typeof(T).GetProperty(members.Destination);
                            var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;

                            if (type != typeof(string) && string.IsNullOrWhiteSpace(v as string))
                            {
                                // A blank cell leaves the property at its default (null for a nullable type).
                            }
                            else if (type == typeof(DateTimeOffset) && (v is string))
                            {
                                string s = (v as string);
                                // 日本固有のJ時間は無し(0900)
                                if (s.ToUpper()[s.Length - 1] == 'J')
                                {
                                    s = s.Substring(0, s.Length - 1);
                                    s += " +9:00";
                                    v = s;
                                }

                                DateTimeOffset valtime = DateTimeOffset.Parse(v as string);
                                prop.SetValue(p, valtime);

                            }
                            else if ((prop.PropertyType == typeof(int?)) && (v is string))
                            {
                                prop.SetValue(p, int.Parse(v as string));

                            }
                            else
                            {
                                prop.SetValue(p, Convert.ChangeType(v, type));
                            }
                        }

                    }
                    objectList.Add(p); // disposeは"using (var book = new XLWorkbook(filename))"で処理する
                    row++;
                }

            }

            return objectList;
        }
    }
}
