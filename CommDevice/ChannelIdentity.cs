/*
 * Pairs a device with an identity code string and exposes the code read-only as IDCode.
 */
namespace CommDevice
{
    public class ChannelIdentity
    {
        public  IDevice Device;
        public string IdentityCode;

        public ChannelIdentity()
        { }

        public string IDCode {
            get { return IdentityCode; }   
        }

    }

}
