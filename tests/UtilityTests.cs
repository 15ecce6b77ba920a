/*
 * Tests the shared helpers: whether RunWithTimeout reports finished and hanging calls and passes
 * on exceptions, and whether ToStringTable lays out its columns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CSC3BDLLCommon;
using Xunit;

namespace PE2Test.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void RunWithTimeoutReportsFinishedAndHangingCalls()
        {
            Assert.True(Utility.RunWithTimeout(param => { }, null));
            // The delegate sleeps two seconds past the limit, so Join gives up and the call
            // returns false. The background thread keeps sleeping but does not hold the process
            // open.
            Assert.False(Utility.RunWithTimeout(
                param => Thread.Sleep(Utility.TimeoutMilliseconds + 2000), null));
        }

        [Fact]
        public void RunWithTimeoutThrowsTheCallsExceptionInTheCaller()
        {
            // The param value reaches the delegate, and the exception thrown on the worker thread
            // comes back out in the caller with its type and message kept.
            var e = Assert.Throws<InvalidOperationException>(() => Utility.RunWithTimeout(
                param => { throw new InvalidOperationException((string)param); }, "crash"));
            Assert.Equal("crash", e.Message);
        }

        [Fact]
        public void ToStringTableAlignsHeaderAndRows()
        {
            var rows = new List<FunctionCallData>
            {
                new FunctionCallData
                {
                    FunctionCall = "binStringToDecimal(\"101\")",
                    DLLResult = "5",
                    ExpectedResult = "5",
                    Match = true,
                    Unmodified = true
                },
                new FunctionCallData
                {
                    FunctionCall = "hexStringToDecimal(\"C0gF\")",
                    DLLResult = "12",
                    ExpectedResult = "-1",
                    Match = false,
                    Unmodified = true
                }
            };
            // ToStringTable joins its lines with Environment.NewLine, so the result is split on
            // that same separator.
            string[] lines = rows.ToStringTable<FunctionCallData>().Split(
                new[] { Environment.NewLine }, StringSplitOptions.None);
            // Each column is as wide as its widest cell. The first is 26, from
            // hexStringToDecimal("C0gF"), so the header is padded with 14 spaces. Unmodified is 10
            // wide, so True keeps 6 trailing spaces, and Match is 5 wide, so True gets 1.
            Assert.Equal(new[]
            {
                "FunctionCall               | DLLResult | ExpectedResult | Match | Unmodified",
                "binStringToDecimal(\"101\")  | 5         | 5              | True  | True      ",
                "hexStringToDecimal(\"C0gF\") | 12        | -1             | False | True      "
            }, lines);
        }
    }
}
