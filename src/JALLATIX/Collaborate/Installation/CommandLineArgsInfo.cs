/*
 * Fills the installer's settings from command-line tokens of the form -name=value. Parse walks the
 * list in order and hands each token to the setter matching its prefix. It stops with an
 * InstallException on the first token it does not know, and values set before that stay set. A
 * repeated option keeps its last value.
 */
using System;
using System.Collections.Generic;
using JALLATIX.Commono.Marco;

namespace JALLATIX.Collaborate.Installation 
{
    public class CommandLineArgsInfo
    {
       
        public string type { get; set; }
        public string curDir { get; set; }
        public int productId { get; set; }
        public string userId { get; set; }
        public string domainName { get; set; }

        /// <summary>
        /// Compared exactly, so for example -type=Update does not count as an update.
        /// </summary>
        public bool IsUpdate => type == "update";

        public int Product => productId;


        public void Parse(List<string> args)
        {
            foreach (var arg in args)
            {
                // The shared flag is set before logging, so within one loop only the first
                // argument seen while it is unset is written to the log.
                if (!Installer.Instance.IsCheck)
                {
                    Installer.Instance.IsCheck = true;
                    Logger.Instance.Log(arg);
                }

                if (arg.StartsWith("-type="))
                {
                    Parse_type(arg);
                    continue;
                }
                if (arg.StartsWith("-curDir="))
                {
                    Parse_curDir(arg);
                    continue;
                }
                if (arg.StartsWith("-productId="))
                {
                    Parse_productId(arg);
                    continue;
                }
                if (arg.StartsWith("-userId="))
                {
                    Parse_userId(arg);
                    continue;
                }
                if (arg.StartsWith("-domainName="))
                {
                    Parse_domainName(arg);
                    continue;
                }
                throw new InstallException(CommandLineArgsException.NOT_SUPPORTED);
            }
        }

        private void Parse_type(string arg)
        {
            type = arg.Substring("-type=".Length);
        }

        private void Parse_curDir(string arg)
        {
            string dirpath = arg.Substring("-curDir=".Length);
            // Strips at most one quote from each end: -curDir="C:\App" gives C:\App, while a lone
            // quote leaves an empty string.
            if (dirpath.EndsWith("\""))
            {
                dirpath = dirpath.Substring(0, dirpath.Length-1);
            }
            if (dirpath.StartsWith("\""))
            {
                dirpath=dirpath.Substring(1, dirpath.Length-1);
            }
            this.curDir = dirpath;
        }

        private void Parse_productId(string arg)
        {
            // Non-numeric text throws FormatException and a value beyond int range throws
            // OverflowException; neither is caught here.
            this.productId = int.Parse(arg.Substring("-productId=".Length));
        }

        private void Parse_userId(string arg)
        {
            this.userId = arg.Substring("-userId=".Length);
        }
        private void Parse_domainName(string arg)
        {
            this.domainName = arg.Substring("-domainName=".Length);
        }
    }
}
