// Stand-in for the host frame that loads the plug-in: its local settings.
namespace RALMETEC.Frame.Utils
{
    /// <summary>
    /// 本地环境
    /// </summary>
    public static class LocalEnv
    {
        /// <summary>
        /// 配置信息
        /// </summary>
        public static class ConfInfo
        {
            /// <summary>
            /// 债券缓存码数，不小于3时三码查询走BondIndexThree索引
            /// </summary>
            public static int CacheDigitLength { get; set; }
        }
    }
}
