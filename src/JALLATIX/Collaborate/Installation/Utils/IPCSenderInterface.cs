
/*
 * Sends strings to another process over .NET Remoting IPC. The constructor registers the given
 * channel if no channel with that name exists yet. SendMessage gets a proxy for the remote object
 * at an address built from the bound process id, and returns that object's reply.
 */
namespace JALLATIX.Collaborate.Installation.Utils
{
    public class IPCSenderInterface
    {
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public IPCSenderInterface(System.Runtime.Remoting.Channels.Ipc.IpcChannel ipcChannel, int processId)
        {
            _channel = ipcChannel;
            _bindProcessId = processId;
            InitIpc();
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        private void InitIpc()
        {
            // Registering the same channel name twice throws, so registration is skipped when the
            // name is already known. The second argument, false, turns off channel security.
            if (System.Runtime.Remoting.Channels.ChannelServices.GetChannel(_channel.ChannelName) == null)
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(_channel, false);
        }

        private string GetIpcUri()
        {
            // The bound process publishes its remoting object on an IPC port named after its id.
            return "ipc://" + _bindProcessId + "/" + HWClientInstall.Enterprise.InterProtol.ServerUri;
        }

        public string SendMessage(string information)
        {
            // GetObject only builds a proxy. Connection failures show up when SendMessage is
            // called on it.
            var remote = (HWClientInstall.Enterprise.FromCommunicationRemotingData)System.Activator.GetObject(
                typeof(HWClientInstall.Enterprise.FromCommunicationRemotingData), GetIpcUri());
            return remote.SendMessage(information);
        }


        private System.Runtime.Remoting.Channels.Ipc.IpcChannel _channel;
        private int _bindProcessId;
    }
}
