namespace CommDevice
{
    /// <summary>
    /// 短信猫设备状态
    /// </summary>
    public enum SMSDevStatus
    {
        /// <summary>
        /// The states an SMS modem moves through while it is being set up and used.
        /// </summary>
        Opened,
        Close,
        Sending,
        Receiving,
        Deleting,
        Idle,
        SetPDU,
        SetCNMI,
        Malfunction,
    }
    /// <summary>
    /// 发送短信编码方式
    /// </summary>
    public enum SMSCode
    {
        /// <summary>
        /// The text encodings that can be chosen for outgoing SMS messages.
        /// </summary>
        Bit7, //7Bit
        Bit8, //8bit
        UCS2, //UCS2
    }
}
