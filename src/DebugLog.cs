using System.Diagnostics;

// ReSharper disable once CheckNamespace
internal sealed class DebugLog {
        /// <summary>
        /// Calls are removed from builds without the DEBUG symbol, argument evaluation included.
        /// </summary>
        [Conditional("DEBUG")]
        public static void WriteDebug(string text) { }
}
