using System;
using HostExample;

namespace Dorlario.Tests
{
    /// <summary>
    /// The tests' own start of the host example: once the add-in's licence check has run (no
    /// licence file here, so it is disabled), the tests enable it to run the jobs behind the check.
    /// </summary>
    public static class Launcher
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Host host = new Host(Console.Out);
            host.Start();
            ((SwAddin)host.Addin).UI.IsAddinEnabled = 1;
            return Program.Run(host, args);
        }
    }
}
