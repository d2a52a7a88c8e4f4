/*
 * Defines the contract other code uses for a communication device: opening, closing, buffered
 * reading, writing, periodic maintenance driven by a requested status and identity properties,
 * plus an enum describing how a device exited.
 */
using CommInfo;

namespace CommDevice
{
    /// <summary>
    /// 用于描述设备退出状况的类型
    /// </summary>
    public enum ExitType
    {
        NormalExit,
        ExceptionExit
    }

    public interface IDevice 
    {
        //针对硬件操作
        bool OpenDevice();
        void CloseDevice();
        int ReadDevice(byte[] buffer, int offset, int count);
        int WriteDevice(byte[] buffer, int offset, int count);
        void MaintainDevice();
        void AddChannelInfo(ChannelIdentity channel);
        void SetStatus(DeviceStatus deviceStatus);
        DeviceStatus GetDeviceStatus();
        
        int DevType
        {
            get;
        }
        int DeviceID
        {
            get;
        }
        string DeviceName
        {
            get;
        }
    }
}
