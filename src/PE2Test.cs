/*
 * Checks the binary and hex string-to-integer functions exported by pe2.dll against managed
 * reference versions. FillData builds random test strings, some with one character swapped for an
 * invalid symbol, plus one all-zero string per list. Each test method calls the DLL and the
 * managed version on separate copies of the same input, records a FunctionCallData row and adds
 * one to score on a match. Main either runs a fixed-seed pass that echoes each input, or, given
 * the single argument "auto", runs AutoMark with an unseeded generator, larger lists and a timeout
 * wrapper, ending with a MARK line. The lists, score and auto flag are shared statics, so FillData
 * must run once before any test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using CSC3BDLLCommon;

namespace PE2
{
    class PE2Test
    {
        private static readonly Regex binaryRegex = new Regex("^[01]{1,8}$",RegexOptions.Compiled);
        /// <summary>
        /// Only uppercase digits match, so a lowercase hex string is treated as invalid.
        /// </summary>
        private static readonly Regex hexRegex = new Regex("^[0-9A-F]{1,4}$",RegexOptions.Compiled);

        [DllImport("pe2.dll", EntryPoint = "binStringToDecimal",
            CallingConvention = CallingConvention.StdCall)]
        public static extern int binStringToDecimal(String binString);
        [DllImport("pe2.dll", EntryPoint = "hexStringToDecimal",
            CallingConvention = CallingConvention.StdCall)]
        public static extern int hexStringToDecimal(String hexstring);

        /// <summary>
        /// Reference result for the DLL. Up to eight binary digits give 0..255, and anything else,
        /// including an empty string, gives -1. For example, "101" gives 5 and "1O1" gives -1.
        /// </summary>
        public static int binStringToDecimal_internal(String binString)
        {
        // Use visible internal (behaves the same) so we have control over behaviour.
            if (binaryRegex.IsMatch(binString))
                return Convert.ToInt32(binString, 2);
            else
                return -1;
        }
        /// <summary>
        /// Accepts one to four uppercase hex digits, so results run 0..65535 and fit an int. For
        /// example, "FF" gives 255, while "fF" or "F|" give -1. Each input is also echoed with its
        /// regex outcome.
        /// </summary>
        public static int hexStringToDecimal_internal(String hexString){
        // Use visible internal (behaves the same) so we have control over behaviour.
            Console.WriteLine("{0}\t{1}", hexString, hexRegex.IsMatch(hexString));
            if (hexRegex.IsMatch(hexString))
                return Convert.ToInt32(hexString, 16);
            else
                return -1;
        }

        /// <summary>
        /// The attribute lets the catch block receive an AccessViolationException raised inside the
        /// native call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static void test_binStringToDecimal(object param)
        {
            string arg = (string)param;
            // The DLL and the reference each get their own copy, so Unmodified can report whether
            // argDLL still equals arg after the native call.
            string argDLL = string.Copy(arg);
            string argIntern = string.Copy(arg);
            try
            {
                var resultDLL = binStringToDecimal(argDLL);
                var resultIntern = binStringToDecimal_internal(argIntern);
                bool result = resultDLL == resultIntern;
                var row =
                  new FunctionCallData
                  {
                      FunctionCall = string.Format("binStringToDecimal(\"{0}\")", arg),
                      DLLResult = string.Format("{0}", resultDLL),
                      ExpectedResult = string.Format("{0}", resultIntern),
                      Match = result,
                      Unmodified = arg.SequenceEqual(argDLL)
                  };
                Utility.Rows.Add(row);
                // score counts matches, at most one per input string.
                score += result ? 1 : 0;
            }
            catch (Exception e)
            {
                // In auto mode every exception propagates to the caller. Otherwise, load failures
                // and access violations are printed and swallowed so the remaining inputs still
                // run, and any other exception is rethrown.
                if(auto) throw;
                Console.WriteLine("ERROR: {0}", e);
                if (e is AccessViolationException || e is BadImageFormatException || e is DllNotFoundException)
                    Console.WriteLine(e.Message);
                else
                {
                    Console.WriteLine(e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same flow as test_binStringToDecimal, applied to the hex pair of functions.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static void test_hexStringToDecimal(object param)
        {
            string arg = (string)param;
            string argDLL = string.Copy(arg);
            string argIntern = string.Copy(arg);
            try
            {
                var resultDLL = hexStringToDecimal(argDLL);
                var resultIntern = hexStringToDecimal_internal(argIntern);
                bool result = resultDLL == resultIntern;
                var row =
                  new FunctionCallData
                  {
                      FunctionCall = string.Format("hexStringToDecimal(\"{0}\")", arg),
                      DLLResult = string.Format("{0}", resultDLL),
                      ExpectedResult = string.Format("{0}", resultIntern),
                      Match = result,
                      Unmodified = arg.SequenceEqual(argDLL)
                  };
                Utility.Rows.Add(row);
                score += result ? 1 : 0;
            }
            catch (Exception e)
            {
                if(auto) throw;
                Console.WriteLine("ERROR: {0}", e);
                if (e is AccessViolationException || e is BadImageFormatException || e is DllNotFoundException)
                    Console.WriteLine(e.Message);
                else
                {
                    Console.WriteLine(e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Filled by FillData and never cleared, so a second FillData call would append another
        /// full set of inputs.
        /// </summary>
        static List<string> binStrings = new List<string>();
        static List<string> hexStrings = new List<string>();
        static int score = 0;
        /// <summary>
        /// None of these characters is a binary digit or an uppercase hex digit, so a corrupted
        /// string always fails the regex and its expected value is -1.
        /// </summary>
        static char[] corruptChars = { 'O', 'l', '|', 'g' };
        /// <summary>
        /// Set only by Main. It selects the larger input lists and makes the test methods rethrow
        /// every exception.
        /// </summary>
        static bool auto = false;
        private static void AutoMark()
        {
            FillData();
            Console.WriteLine("Auto marking");
            bool result = true;
            try
            {
                // Resolves every DllImport in the class up front, so a missing DLL or entry point
                // fails here before any test runs.
                Marshal.PrelinkAll(typeof(PE2Test));
                foreach (string binStr in binStrings)
                {
                    result &= Utility.RunWithTimeout(
                              new ParameterizedThreadStart(test_binStringToDecimal),
                              binStr);
                }
                foreach (string hexStr in hexStrings)
                {
                    result &= Utility.RunWithTimeout(
                              new ParameterizedThreadStart(test_hexStringToDecimal),
                              hexStr);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
            Console.WriteLine(Utility.Rows.ToStringTable<FunctionCallData>());
            // D3 zero-pads the score, so 97 prints as MARK<097>. Auto mode has 50 binary and 50
            // hex inputs, so the highest mark is 100.
            Console.WriteLine("MARK<{0:D3}>", score);
        }
        private static void FillData()
        {
            int baseCount = 10;
            if (auto){
                baseCount = 50;
            }
            // The loop makes baseCount-1 random strings, and one fixed string is added after it,
            // giving 10 inputs per list normally and 50 in auto mode.
            for (int i = 0; i < baseCount-1; i++)
            {
                // Generates strings of random binary between length 1 and 8.
                string str = Convert.ToString(Utility.RandGen.Next(0, 0b_1_0000_0000), 2);
                if (Utility.RandGen.NextDouble() < 0.1)
                {
                    // 10% chance to corrupt the random data
                    char[] chars = str.ToCharArray();
                    chars[Utility.RandGen.Next(0, str.Length)] =
                        corruptChars[Utility.RandGen.Next(0, corruptChars.Length)];
                    str = new string(chars);
                }
                binStrings.Add(str);
            }
            // Convert.ToString never emits leading zeros, so this is the only binary input with
            // leading zeros and it also covers the full eight-digit length.
            binStrings.Add("00000000");
            for (int i = 0; i < baseCount-1; i++)
            {
                // Generates strings of random hex
                string str = Convert.ToString(Utility.RandGen.Next(0, 60000), 16).ToUpper();
                if (Utility.RandGen.NextDouble() < 0.1)
                {
                    // 10% chance to corrupt the random data
                    char[] chars = str.ToCharArray();
                    chars[Utility.RandGen.Next(0, str.Length)] =
                        corruptChars[Utility.RandGen.Next(0, corruptChars.Length)];
                    str = new string(chars);
                }
                hexStrings.Add(str);
            }
            // Random values 0..59999 give one to four hex digits without leading zeros, so "0000"
            // covers the zero-padded case.
            hexStrings.Add("0000");
        }
        static void Main(string[] args)
        {
            // Auto mode uses an unseeded generator, so each automatic run tests different strings.
            if (args.Length == 1 && args[0].Equals("auto"))
            {
                auto = true;
                Utility.RandGen = new Random();
                AutoMark();
                return;
            }
            // Use a fixed seed for reproducible behaviour, this will give same
            // results for every run
            Utility.RandGen = new Random(42);
            try
            {
                FillData();

                // Tests run directly on this thread with no timeout. Each input is printed first,
                // so if the process dies the last printed line shows which input caused it.
                foreach (string binStr in binStrings)
                {
                    Console.WriteLine(binStr);
                    test_binStringToDecimal(binStr);
                }
                foreach (string hexStr in hexStrings)
                {
                    Console.WriteLine(hexStr);
                    test_hexStringToDecimal(hexStr);
                }
            }
            catch (AccessViolationException e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine("Ensure that functions have the correct entry/exit code.");
                Console.WriteLine("Ensure that functions have the correct return with return value.");
                // The exit code flags failure, and control falls through so the rows recorded so
                // far are still printed as a table.
                Environment.ExitCode = -1;
            }
            catch (DllNotFoundException e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine("Ensure that the dll is in the same folder as this executable.");
                Environment.ExitCode = -1;
            }
            Console.WriteLine(Utility.Rows.ToStringTable<FunctionCallData>());
        }
    }
}
