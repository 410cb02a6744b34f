using System;
using System.Diagnostics;

namespace FenriLix
{
    class Program
    {
        static void Main(string[] args)
        {
            // Needs at least two arguments, or indexing throws before any test starts; each string
            // becomes prefix, space, args[0], space, args[1], e.g. "CPF /Q x y".
            string sCPQuickTest = sCPTestParam + " " + args[0] + " " + args[1];
            string sMBQuickTest = sMBTestParam + " " + args[0] + " " + args[1];
            string sDiskHealthQuickTest = sDiskTestParam + " " + args[0] + " " + args[1];

            // Array order sets run order.
            string[] sParams = { sCPQuickTest, sMBQuickTest, sDiskHealthQuickTest };
            QuickTesting(sDiagnosticExe, sParams);
        }

        /// <summary>
        /// Starts the one executable once per argument string, in array order.
        /// </summary>
        public static void QuickTesting(string sTestExe, string[] sParams)
        {
            foreach (string sP in sParams)
            {
                Process runTest = new Process();
                runTest.StartInfo.FileName = sTestExe;
                runTest.StartInfo.Arguments = sP;
                runTest.StartInfo.UseShellExecute = false;
                try
                {
                    runTest.Start();
                }
                catch (Exception ex)
                {
                    // A failed start reports the error and sets exit code 1, but the remaining
                    // argument strings still run.
                    Console.Error.WriteLine("Could not start " + sTestExe + " " + sP + ": " + ex.Message);
                    Environment.ExitCode = 1;
                    continue;
                }


                // Waiting here keeps runs sequential, never overlapping.
                runTest.WaitForExit();
            }
        }

        private static string sDiagnosticExe = "GarbeRo.exe";
        private static string sMBTestParam = "MBS /Q";
        private static string sCPTestParam = "CPF /Q";
        private static string sDiskTestParam = "HST /Q";
    }
}
