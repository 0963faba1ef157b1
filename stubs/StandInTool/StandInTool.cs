// Stand-in for the outside programs the installer embeds and starts (the VC++ 2017 runtime setup,
// vc_redist_2017.x86.exe, and the Autodesk uninstall tool, UninstallTool.exe), which are not here:
// it prints its name and arguments and exits 0.
using System;
using System.IO;

namespace StandInTool
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string name = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            Console.WriteLine(name + " " + string.Join(" ", args));
            return 0;
        }
    }
}
