using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace CSC3BDLLCommon
{
    public static class Utility
    {
        // How long one library call may run before it counts as hanging.
        public const int TimeoutMilliseconds = 3000;

        public static Random RandGen;
        public static List<FunctionCallData> Rows = new List<FunctionCallData>();

        /// <summary>
        /// Runs method with param on a background thread and waits up to TimeoutMilliseconds.
        /// Returns whether it finished; an exception thrown on that thread is thrown again here.
        /// </summary>
        public static bool RunWithTimeout(ParameterizedThreadStart method, object param)
        {
            ExceptionDispatchInfo error = null;
            var thread = new Thread(arg =>
            {
                try
                {
                    method(arg);
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
            });
            thread.IsBackground = true;
            thread.Start(param);
            bool finished = thread.Join(TimeoutMilliseconds);
            if (finished && error != null)
                error.Throw();
            return finished;
        }

        /// <summary>
        /// A text table: a header of T's public property names, then one line per item, each
        /// column padded to its widest cell.
        /// </summary>
        public static string ToStringTable<T>(this IEnumerable<T> items)
        {
            var properties = typeof(T).GetProperties();
            var lines = new List<string[]>();
            lines.Add(properties.Select(p => p.Name).ToArray());
            foreach (T item in items)
            {
                lines.Add(properties.Select(p => string.Format("{0}", p.GetValue(item))).ToArray());
            }
            var widths = Enumerable.Range(0, properties.Length)
                .Select(i => lines.Max(cells => cells[i].Length)).ToArray();
            return string.Join(Environment.NewLine,
                lines.Select(cells => string.Join(" | ", cells.Select((c, i) => c.PadRight(widths[i])))));
        }
    }
}
