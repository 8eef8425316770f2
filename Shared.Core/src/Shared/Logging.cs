using System.Diagnostics;

namespace Shared
{
    /// <summary>
    /// Writes caught exceptions to the trace listeners.
    /// </summary>
    public static class Logging
    {
        public static void WriteException(Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
    }
}
