// Stand-in for the Windows Script Host object model (COM, IWshRuntimeLibrary), which is not
// available here: WshShell.CreateShortcut and IWshShortcut.Save write a shortcut file holding
// its target, arguments, icon, working folder and window style as "Name=value" lines.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string IconLocation { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string path)
        {
            return new Shortcut(path);
        }

        private class Shortcut : IWshShortcut
        {
            public Shortcut(string path)
            {
                FullName = path;
            }

            public string FullName { get; }
            public string TargetPath { get; set; }
            public string Arguments { get; set; }
            public string IconLocation { get; set; }
            public string WorkingDirectory { get; set; }
            public int WindowStyle { get; set; }

            public void Save()
            {
                File.WriteAllLines(FullName, new[]
                {
                    "TargetPath=" + TargetPath,
                    "Arguments=" + Arguments,
                    "IconLocation=" + IconLocation,
                    "WorkingDirectory=" + WorkingDirectory,
                    "WindowStyle=" + WindowStyle
                });
            }
        }
    }
}
