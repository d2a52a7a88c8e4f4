/*
 * Declares a delegate for events that carry a DevTcpClient argument.
 */
using CommInfo;

namespace CommDevice
{
    public delegate void NetEvent(object sender, DevTcpClient e);
}
