/*
 * Runs PE2Test.exe as a child process under mono and checks the table it prints. Run launches it
 * with the given arguments, reads all of standard output, requires exit code 0 and returns the
 * output as trimmed lines. Calls keeps only the lines that show a StringToDecimal call. The
 * default run must print 20 calls that all match, and the "auto" argument must print 100 calls
 * followed by a final mark line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PE2Test.Tests
{
    /// <summary>
    /// Starts PE2Test.exe under Mono, as a user does, beside the stand-in pe2.dll.
    /// </summary>
    public class JobTests
    {
        private static string[] Run(string args)
        {
            // The test output folder, where the build copies PE2Test.exe and pe2.dll.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.Combine(folder, "PE2Test.exe");
            // The library has to sit beside the executable, so the test fails here rather than
            // inside the launched process.
            Assert.True(File.Exists(Path.Combine(folder, "pe2.dll")));
            // The executable path is quoted so that a folder containing spaces stays a single
            // argument to mono.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full output pipe cannot block the
                // child while the test waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                // Splitting on '\n' leaves a '\r' and the table's column padding at the end of
                // each line, and TrimEnd strips both so the end-anchored patterns below can match.
                return output.Split('\n').Select(line => line.TrimEnd()).ToArray();
            }
        }

        private static string[] Calls(string[] lines)
        {
            return lines.Where(line => line.Contains("StringToDecimal(\"")).ToArray();
        }

        [Fact]
        public void CheckRunPrintsTwentyMatchingCalls()
        {
            string[] calls = Calls(Run(""));
            Assert.Equal(20, calls.Length);
            // The last two cells of each call row, Match and Unmodified, must both be True.
            Assert.All(calls, call => Assert.Matches(@"\| True +\| True$", call));
            Assert.Contains(calls, call => Regex.IsMatch(call,
                @"^binStringToDecimal\(""00000000""\) +\| 0 +\| 0 +\|"));
        }

        [Fact]
        public void AutoRunEndsWithFullMark()
        {
            string[] lines = Run("auto");
            Assert.Equal(100, Calls(lines).Length);
            // The output ends with a newline, so the split leaves a trailing empty line, which
            // this search skips.
            Assert.Equal("MARK<100>", lines.Last(line => line.Length > 0));
        }
    }
}
