// Stand-in for the vendor's trace log (DevExpress.Persistent.Base): writes to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace DevExpress.Persistent.Base
{
    public class Tracing
    {
        public static Tracing Tracer { get; } = new Tracing();

        public void LogWarning(string text, params object[] args) => Trace.TraceWarning(text, args);

        public static void LogError(Guid id, Exception exception) => Trace.TraceError("{0}: {1}", id, exception);
    }
}
