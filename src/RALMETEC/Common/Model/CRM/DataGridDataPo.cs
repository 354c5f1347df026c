namespace RALMETEC.Common.Model.CRM
{
    /// <summary>
    /// 查询结果的表格行数据
    /// </summary>
    public class DataGridDataPo
    {
        /// <summary>
        /// 机构(联系人)
        /// </summary>
        public string InstTraderName { get; set; }

        /// <summary>
        /// 联系人idbkey
        /// </summary>
        public string IdbKey { get; set; }

        /// <summary>
        /// 机构idbkey
        /// </summary>
        public string InstIdbKey { get; set; }

        /// <summary>
        /// 联系人名称
        /// </summary>
        public string TraderName { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        public string InstName { get; set; }

        /// <summary>
        /// 机构代码
        /// </summary>
        public string instcode { get; set; }

        /// <summary>
        /// 机构拼音首字母
        /// </summary>
        public string PinYin { get; set; }

        /// <summary>
        /// 机构拼音全拼
        /// </summary>
        public string PinYinFull { get; set; }
    }
}
