// Stand-in for the CAD host: the entry point of the host example (see Host).
using System;
using System.Collections.Generic;

namespace HostExample
{
    public static class Program
    {
        /// <summary>
        /// Commands, one a line on the standard input or one an argument:
        ///   commands                  list the add-in's toolbar and menu commands (on/off)
        ///   click NAME|CALLBACK       click a command, e.g. click ControlDispatcher( 0 )
        ///   file PATH[;PATH]          answer the next file dialog with these files
        ///   answer N                  answer the next message box with result N
        ///   page                      show the open property page's controls
        ///   set ID VALUE / press ID   set a control's value / press a button
        ///   ok / cancel               close the open property page
        ///   selectface N [X Y Z]      select the face of decal N at a point
        ///   selectfeature NAME / clear  select the first feature whose name starts so / clear
        ///   new                       make a new part
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            Host host = new Host(Console.Out);
            host.Start();
            return Run(host, args);
        }

        /// <summary>Runs the commands on a started host, then stops it.</summary>
        public static int Run(Host host, string[] args)
        {
            Console.WriteLine("add-in loaded: " + Host.AddinType);
            host.Execute("commands");
            IEnumerable<string> lines = args.Length > 0 ? args : ReadLines();
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try { host.Execute(line); }
                catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
            }
            host.Stop();
            return 0;
        }

        private static IEnumerable<string> ReadLines()
        {
            string line;
            while ((line = Console.ReadLine()) != null) yield return line;
        }
    }
}
