/*
 * Keeps one process-wide set of trace flags, all set at start, that callers test, add to and clear
 * with bitwise operations; the trace and log methods carry Conditional("DEBUG"), so calls to them
 * are dropped from builds without that symbol.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Shared.Core
{
    /// <summary>
    /// ユーザー定義のTrace機能（switch文関係）
    /// </summary>
    public static class TraceCondition
    {
        /// <summary>
        /// Static, so every caller in the process reads and changes the same flags.
        /// </summary>
        private static TraceFlags conditions = TraceFlags.All;
        public static TraceFlags Conditions
        {
            get { return conditions; }
            set { conditions = value; }
        }
        public static bool IsSet(TraceFlags flg)
        {
            // True only when every bit of flg is set: with only A set, asking for A|B gives false,
            // and an all-zero flg always gives true.
            if ((conditions & flg) == flg) return true;
            return false;
        }
        public static void Set(TraceFlags flg)
        {
            conditions |= flg;
        }
        public static void Remove(TraceFlags flg)
        {
            // Clears just the bits in flg and leaves the rest as they were.
            conditions &= (~flg);
        }
        [Conditional("DEBUG")]
        public static void TraceWriteLineIf(TraceFlags flags, string? callerclass, string? callermethod,
            string message)
        {
        }
        [Conditional("DEBUG")]
        public static void TraceWriteLineIf(TraceFlags flags, string message)
        {

            // Frame 1 is the method that called this one.
            var callerMethod = new StackFrame(1)?.GetMethod();
            var callerMethodName = callerMethod?.Name;
            if (callerMethod == null) { return; }
            var callerClassName = callerMethod.DeclaringType?.Name;
        }
        [Conditional("DEBUG")]
        public static void TraceWriteLineIf(TraceFlags flags)
        {

            var callerMethod = new StackFrame(1).GetMethod();
            var callerMethodName = callerMethod?.Name;
            if (callerMethod == null) { return; }
            var callerClassName = callerMethod.DeclaringType?.Name;
        }

        /// <summary>
        /// 例外のトレース時のログメッセージの出力処理
        /// DEBUGビルドのみ
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="log"></param>
        [Conditional("DEBUG")]
        public static void WriteLog(string msg, Exception log)
        {
        }
    }
}
