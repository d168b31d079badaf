// Stand-in for drv-ins.exe, the Windows USB driver installer, which can't be had here: it prints
// the driver that its arguments ask for, installs nothing and exits 0.
using System;
using System.Collections.Generic;

namespace drv_ins
{
    static class Program
    {
        static int Main(string[] args)
        {
            // A value may come split at its spaces, with its quotes, where the caller's quoting
            // is not understood; its words are joined up to the next option.
            Dictionary<string, string> options = new Dictionary<string, string>();
            string option = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("-"))
                {
                    option = arg;
                    options[option] = "";
                }
                else if (option != null)
                {
                    options[option] = (options[option] + " " + arg.Trim('\'', '"')).Trim();
                }
            }
            Func<string, string> value = name => options.TryGetValue(name, out string v) ? v : "";
            Console.WriteLine("drv-ins stand-in: driver type " + value("-t") + " for '" + value("-n") + "' by '"
                + value("-m") + "', vendor id " + value("-v") + ", product id " + value("-p") + ", log level "
                + value("-l") + "; nothing installed.");
            return 0;
        }
    }
}
