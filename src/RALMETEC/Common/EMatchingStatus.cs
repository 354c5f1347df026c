namespace RALMETEC.Common
{
    /// <summary>
    /// 匹配状态，作为M_MatchingPo和AutoMatchingOrderItemInfo
    /// </summary>
    public enum EMatchingStatus
    {
        /// <summary>
        /// 0
        /// </summary>
        预热 = 0,
        /// <summary>
        /// 1
        /// </summary>
        进行,
        /// <summary>
        /// 2
        /// </summary>
        失效,
        /// <summary>
        /// 3
        /// </summary>
        删除,
        /// <summary>
        /// 4，I已下单，O已成交，算法中用到
        /// </summary>
        匹配,
        /// <summary>
        /// 5
        /// </summary>
        完成
    }
}
