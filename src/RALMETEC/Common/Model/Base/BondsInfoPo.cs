namespace RALMETEC.Common.Model.Base
{
    /// <summary>
    /// 债券信息
    /// </summary>
    public class BondsInfoPo
    {
        /// <summary>
        /// 债券代码，含市场后缀，如000118.SZE
        /// </summary>
        public string BondID { get; set; }

        /// <summary>
        /// 债券简称
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// 简称拼音首字母
        /// </summary>
        public string pinYin { get; set; }

        /// <summary>
        /// 简称拼音全拼
        /// </summary>
        public string pinYinFull { get; set; }

        /// <summary>
        /// 上市市场
        /// </summary>
        public string ListedMarket { get; set; }
    }
}
