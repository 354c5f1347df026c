/*
 * Builds two lookup tables over the bond list. One maps every lowercase three-character window of
 * a bond's ID, short name and both pinyin forms to its bonds. The other maps the last three
 * characters of the code before the market suffix. Each key holds an inner dictionary keyed by
 * BondID, so a bond whose window repeats across fields is stored once.
 */
using RALMETEC.Common.Model.Base;
using System.Collections.Generic;

namespace RALMETEC.Common.Utils
{
    /// <summary>
    /// 债券检索索引，内层字典以BondID为键
    /// </summary>
    public static class ConstIndex
    {
        /// <summary>
        /// 三码窗口索引：BondID、简称、拼音、全拼的每个小写三字符窗口
        /// </summary>
        public static Dictionary<string, Dictionary<string, BondsInfoPo>> BondIndex { get; private set; } = new Dictionary<string, Dictionary<string, BondsInfoPo>>();

        /// <summary>
        /// 后三码索引：BondID第一个'.'之前部分的最后三个字符
        /// </summary>
        public static Dictionary<string, Dictionary<string, BondsInfoPo>> BondIndexThree { get; private set; } = new Dictionary<string, Dictionary<string, BondsInfoPo>>();

        /// <summary>
        /// 加载债券后由宿主调用，重建两个索引
        /// </summary>
        public static void BuildBondIndex(IEnumerable<BondsInfoPo> bonds)
        {
            var bondIndex = new Dictionary<string, Dictionary<string, BondsInfoPo>>();
            var bondIndexThree = new Dictionary<string, Dictionary<string, BondsInfoPo>>();
            foreach (BondsInfoPo bond in bonds)
            {
                foreach (string field in new[] { bond.BondID, bond.ShortName, bond.pinYin, bond.pinYinFull })
                {
                    // A null field counts as empty. Fields shorter than three characters add
                    // nothing. For example, gk1801 yields gk1, k18, 180 and 801.
                    string text = (field ?? "").ToLower();
                    for (int i = 3; i <= text.Length; i++)
                    {
                        Add(bondIndex, text.Substring(i - 3, 3), bond);
                    }
                }
                // For 000118.SZE the code is 000118, keyed under 118. An ID without a dot uses the
                // whole ID.
                string code = (bond.BondID ?? "").Split('.')[0];
                if (code.Length >= 3)
                {
                    Add(bondIndexThree, code.Substring(code.Length - 3), bond);
                }
            }
            // Both indexes are built in locals and swapped in at the end, so readers never see a
            // partly built index.
            BondIndex = bondIndex;
            BondIndexThree = bondIndexThree;
        }

        private static void Add(Dictionary<string, Dictionary<string, BondsInfoPo>> index, string key, BondsInfoPo bond)
        {
            if (!index.TryGetValue(key, out var dic))
            {
                dic = new Dictionary<string, BondsInfoPo>();
                index.Add(key, dic);
            }
            // A later bond with the same BondID under the same key replaces the earlier one. A
            // null BondID throws.
            dic[bond.BondID] = bond;
        }
    }
}
