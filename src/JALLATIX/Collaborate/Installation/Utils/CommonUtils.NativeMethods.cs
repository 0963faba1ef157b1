/*
 * Win32 declarations for finding a window by class or title and sending it a message, plus console
 * allocation, release and standard-handle lookup. Sending WM_SYSCOMMAND with SC_CLOSE to a found
 * window asks it to close as though its close box were clicked.
 */
using System;
using System.Runtime.InteropServices;

namespace JALLATIX.Collaborate.Installation.Utils
{
    internal static partial class CommonUtils
    {
        [DllImport("user32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);

        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_CLOSE = 0xF060;

        [DllImport("Kernel32")]
        private static extern bool FreeConsole();

        [DllImport("Kernel32")]
        private static extern bool AllocConsole();

        private const int STD_OUTPUT_HANDLE = -11;

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetStdHandle(int nStdHandle);
    }
}
