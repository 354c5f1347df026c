namespace RALMETEC.Common
{
    /// <summary>
    /// Each value is the character code of the status letter in its summary, so 已申请 is 78 for 'N'
    /// and 处理中 is 48 for '0'.
    /// </summary>
    public enum EOrderStatus
    {
        /// <summary>
        /// N                        
        /// </summary>
        已申请 = 78,
        /// <summary>
        /// 0
        /// </summary>
        处理中 = 48,
        /// <summary>
        /// 1
        /// </summary>
        部分确认 = 49,
        /// <summary>
        /// 2
        /// </summary>
        完全确认 = 50,
        /// <summary>
        /// 4
        /// </summary>
        已撤销 = 52,
        /// <summary>
        /// 8
        /// </summary>
        失败 = 56,
        /// <summary>
        /// E
        /// </summary>
        BrokerB确认 = 69,
        /// <summary>
        /// F
        /// </summary>
        BrokerB拒绝 = 70,
        /// <summary>
        /// G
        /// </summary>
        BrokerA确认 = 71,
        /// <summary>
        /// H
        /// </summary>
        BrokerA拒绝 = 72,
        /// <summary>
        /// C
        /// </summary>
        撤销 = 67

    }
}
