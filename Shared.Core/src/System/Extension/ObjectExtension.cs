/*
 * Copies values from one object to another by reflection, matching members by name, properties
 * first and then fields. Each source member is compared against every destination member of the
 * same kind, and the value is read and written through a lookup by that name. That lookup finds
 * only public members, so a copy happens only where both types expose the member publicly.
 */
using System.Linq;
using System.Reflection;

namespace System.Extension
{
    /// <summary>
    /// オブジェクトから、オブジェクトにメンバーの値をコピーする拡張メソッドクラス
    /// </summary>
    public static class ObjectExtension
    {
        /// <summary>
        /// [制限が有ります：同じ構造体のオブジェクトのみコピーできます]
        /// オブジェクトから、オブジェクトにメンバーをコピーする拡張メソッドクラス<br />
        /// オブジェクトに同じメンバーが存在しなければコピーされません。
        /// </summary>
        ///  
        /// <param name="fromObject">コピー元オブジェクト</param>
        /// <param name="toObject">コピー先オブジェクト</param>
        public static void CopyTo(this object fromObject, object toObject)
        {
            // A null on either side returns at once without copying.
            if (toObject == null || fromObject == null) return;

            // コピー対象の全メンバーの取得
            var fromMembers = fromObject.GetType().GetMembers(
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Instance
                );

            // コピー先の全メンバーの取得
            var toMembers = toObject.GetType().GetMembers(
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Instance
                );

            // プロパティのコピー
            foreach (var fromMember in fromMembers.Where(f => f.MemberType == MemberTypes.Property))
            {
                foreach (var toMember in toMembers.Where(f => f.MemberType == MemberTypes.Property))
                {
                    // Property types are compared by their base type, so string (base Object) and
                    // int (base ValueType) never pair; a copy also needs a set accessor on the
                    // destination property.
                    if ((fromMember.Name == toMember.Name) &&
                         (((System.Reflection.PropertyInfo)fromMember).PropertyType.BaseType
                            == ((System.Reflection.PropertyInfo)toMember).PropertyType.BaseType) &&
                        toObject.GetType().GetProperty(toMember.Name)?.CanWrite == true &&
                        fromObject.GetType().GetProperty(fromMember.Name) != null)
                        toObject.GetType().GetProperty(toMember.Name).SetValue(toObject,
                            fromObject.GetType().GetProperty(fromMember.Name).GetValue(fromObject));
                }
            }

            // フィールドのコピー
            foreach (var fromMember in fromMembers.Where(f => f.MemberType == MemberTypes.Field))
            {

                foreach (var toMember in toMembers.Where(f => f.MemberType == MemberTypes.Field))
                {
                    // GetField by name finds only public fields, so the non-public fields gathered
                    // above are never copied.
                    if ((fromMember.Name == toMember.Name) && (fromMember.GetType().Name == toMember.GetType().Name)
                        && toObject.GetType().GetField(toMember.Name) != null &&
                        fromObject.GetType().GetField(fromMember.Name) != null)
                        toObject.GetType().GetField(toMember.Name).SetValue(toObject,
                            fromObject.GetType().GetField(fromMember.Name).GetValue(fromObject));
                }
            }
        }
    }
}
