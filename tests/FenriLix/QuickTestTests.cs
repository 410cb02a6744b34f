using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.FenriLix
{
    public class QuickTestTests
    {
        [Fact]
        public void Main_RunsTheThreeQuickTestsInTurn()
        {
            string sDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(sDir);
            // A GarbeRo.exe that records its arguments, one line per start.
            string sFake = Path.Combine(sDir, "GarbeRo.exe");
            File.WriteAllText(sFake, "#!/bin/sh\necho \"$@\" >> args.txt\n");
            Process.Start("chmod", "+x " + sFake).WaitForExit();

            ProcessStartInfo psi = new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FenriLix.exe") + "\" 100 200");
            psi.WorkingDirectory = sDir;
            psi.UseShellExecute = false;
            using (Process p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(30000));
            }

            Assert.Equal(new[] { "CPF /Q 100 200", "MBS /Q 100 200", "HST /Q 100 200" },
                File.ReadAllLines(Path.Combine(sDir, "args.txt")));
        }
    }
}
