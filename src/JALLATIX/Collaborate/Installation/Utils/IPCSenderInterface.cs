
namespace JALLATIX.Collaborate.Installation.Utils
{
    /// <summary>
    /// Wraps a .NET Remoting IPC channel together with the id of the process that messages are
    /// meant for.
    /// </summary>
    public class IPCSenderInterface
    {
        /// <summary>
        /// A Demand check makes every caller on the stack hold this permission before the
        /// constructor runs.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public IPCSenderInterface(System.Runtime.Remoting.Channels.Ipc.IpcChannel ipcChannel, int processId)
        {
            _channel = ipcChannel;
            _bindProcessId = processId;
            InitIpnc();
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        private void InitIpnc()
        {
        }

        private string GetIpcUri()
        {
            return null;
        }

        public string SendMessage(string information)
        {
            return null;
        }


        private System.Runtime.Remoting.Channels.Ipc.IpcChannel _channel;
        private int _bindProcessId;
    }
}
