using System.Collections.Generic;

namespace System.Extension
{
    /// <summary>
    /// 取り込み元の列名と取り込み先のメンバー名の組
    /// </summary>
    public class MemberPair
    {
        /// <summary>
        /// 取り込み元の列名
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// 取り込み先のメンバー名
        /// </summary>
        public string Destination { get; set; }

        /// <summary>
        /// 取り込み元の列番号（2つ指定すると値を空白で連結する）
        /// </summary>
        public List<int>? Index { get; set; }
    }
}
