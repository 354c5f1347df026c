using System.ComponentModel;

namespace RALMETEC.Common
{
    /// <summary>
    /// 方向 1-买入 -1-卖出
    /// </summary>
    public enum EQuoteSide
    {
        /// <summary>
        /// The Description holds the sign as text, and it equals the integer value.
        /// </summary>
        [Description("-1")]
        Ofr = -1,
        [Description("1")]
        Bid = 1
    }
}
