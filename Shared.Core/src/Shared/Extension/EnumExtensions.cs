/*
 * Finds an attribute placed on an enum member by looking up the member's name and reading the
 * attributes of that field.
 */
using System;
using System.Linq;

namespace Shared.Extension
{
    /// <summary>
    /// ビュー内の　enum-type使用しているのドロップダウン列挙コントロールで使用。
    /// </summary>
    public static class EnumExtensions
    {
        public static TAttribute? GetAttribute<TAttribute>(this Enum value)
            where TAttribute : Attribute
        {
            var enumType = value.GetType();
            // Enum.GetName gives null for a value that no member equals, and GetField then throws.
            var name = Enum.GetName(enumType, value);
            // SingleOrDefault returns null when the member lacks the attribute and throws when the
            // member has more than one of that type.
            return enumType.GetField(name).GetCustomAttributes(false).OfType<TAttribute>().SingleOrDefault();
        }
    }
    /// <summary>
    /// ドロップダウン列挙クラス
    /// Tag Helper「enum-type=typeof(列挙体)」に使用する
    /// </summary>
    public class EnumExtensionAttribute : Attribute
    {
        /// <summary>
        /// 列挙体の名前
        /// </summary>
        public required string Name { get; set; }

        /// <summary>
        /// 列挙体にあるDisplayNameに指定した名前
        /// </summary>
        public required string DisplayName { get; set; }

        /// <summary>
        /// 列挙体にあるXControlに指定した.cs（厳密には.cs内の構造体）
        /// </summary>
        public Type? Control { get; set; }
    }
}
