/*
 * Runs the installer inside another program: it calls IOUtils.KillProcess for CloudRevitToolbar
 * with the team-space path, registers the embedded-assembly resolver, then calls Program.Main.
 */
using System;
using System.Linq;
using JALLATIX.Collaborate.Installation.Utils;

namespace JALLATIX.Collaborate.Installation
{
    public class ExportInterface
    {
        public static void Update(params object[] param)
        {
            //关闭插件程序
            string teamSpace = @"C:\Users\Public\hwidentity\707389555\JALRILIN\TeamSpace";
            string[] kills = { "CloudRevitToolbar" };
            foreach (string s in kills)
            {
                IOUtils.KillProcess(s, teamSpace);
            }
            AppDomain.CurrentDomain.AssemblyResolve += Program.CurrentDomain_AssemblyResolve;
            // Only string entries of param are passed on; the rest are dropped.
            Program.Main(param.OfType<String>().ToArray());
        }
    }
}
