using System;
using System.Diagnostics;
using System.IO;

namespace Dorlario.Tests
{
    /// <summary>
    /// A clean machine for the host example: its own copy of the build output and the Resources
    /// folder beside it, and its own home folder (registry, user data). Each Run is one start.
    /// </summary>
    internal class Machine
    {
        private static readonly string Build = Path.GetDirectoryName(typeof(Machine).Assembly.Location);

        public readonly string Root = Path.Combine(Path.GetTempPath(), "dorlario-" + Guid.NewGuid().ToString("N"));
        public string Bin { get { return Path.Combine(Root, "bin"); } }

        public Machine()
        {
            Directory.CreateDirectory(Path.Combine(Root, "home"));
            Copy(Build, Bin);
            Copy(Path.Combine(Build, "..", "Resources"), Path.Combine(Root, "Resources"));
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            // Program files only: no trial record or settings of another run come along.
            foreach (string file in Directory.GetFiles(from))
                if (".dll.exe.config.resources".Contains(Path.GetExtension(file)))
                    File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        public static string Data(string file)
        {
            DirectoryInfo dir = new DirectoryInfo(Build);
            while (!Directory.Exists(Path.Combine(dir.FullName, "tests", "data")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "tests", "data", file);
        }

        /// <summary>Starts the host example with these commands and returns what it printed.</summary>
        public string Run(params string[] commands)
        {
            return Start("HostExample.exe", commands);
        }

        /// <summary>Starts the tests' Launcher: the host example, enabled after the licence check.</summary>
        public string RunBehindLicenceCheck(params string[] commands)
        {
            return Start("Dorlario.Tests.exe", commands);
        }

        private string Start(string program, string[] commands)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", program);
            foreach (string command in commands)
                start.Arguments += " \"" + command.Replace("\"", "\\\"") + "\"";
            start.WorkingDirectory = Bin;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["HOME"] = Path.Combine(Root, "home");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            start.EnvironmentVariables.Remove("XDG_DATA_HOME");
            using (Process process = Process.Start(start))
            {
                System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(180000))
                    process.Kill();
                return output.Result;
            }
        }
    }
}
