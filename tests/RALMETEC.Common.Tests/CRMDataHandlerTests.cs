/*
 * Exercises CRMDataHandler against a small fixture published through the host's Publish. xUnit
 * constructs the class anew for every test. That republishes the data, rebuilds ConstIndex, resets
 * CacheDigitLength to 3 and installs a fresh form, so changes one test makes do not reach the
 * next. Each assertion pins the expected hits and their order.
 */
using RALMETEC.Common.CRM;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

// CRMDataHandler is a singleton and ConstIndex and LocalEnv are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RALMETEC.Common.Tests
{
    public class CRMDataHandlerTests
    {
        /// <summary>
        /// Every test instance gets the same singleton; only its Application form is replaced by
        /// the constructor.
        /// </summary>
        private readonly ICRMDataHandler handler = CRMDataHandler.Instance;

        public CRMDataHandlerTests()
        {
            DataSet data = new DataSet();
            // C001 appears in two rows that differ only in biztype, so contact and broker results
            // must not list that trader twice. The managers column holds comma-separated broker
            // IDs.
            data.Tables.Add(Table("CRM_Contact", "id,idbkey,instid,instname,namecn,pinyin,pinyinfull,biztype,managers",
                "C001|T001|I001|华夏银行|黄晓|hx|huangxiao|BNC|B001,B002",
                "C001|T001|I001|华夏银行|黄晓|hx|huangxiao|Bill|B001",
                "C002|T002|I002|招商资管|张三|zs|zhangsan|BNC|B001",
                "C003|T003|I003|招商银行|O'Neil|oneil|oneil|BNC|B002"));
            // I004 has an empty short name and I002 is an asset-management name. The fuzzy
            // institution test expects 招商 to skip both and return only I003.
            data.Tables.Add(Table("CRM_Inst", "idbkey,instcode,shortnamecn,pinyin,pinyinfull,taglist,bncshortnamelist,billshortnamelist,instbncshortname",
                "I001|HXYH|华夏银行|hxyh|huaxiayinhang|BOND,bill||华夏|华夏",
                "I002|ZSZG|招商资管|zszg|zhaoshangziguan|BOND|招商资管||招商",
                "I003|ZSYH|招商银行|zsyh|zhaoshangyinhang|BOND,bill|招商银行|招行|招商",
                "I004|ZSXT||zsxt|zhaoshangxintuo|BOND|招商信托||招商",
                "I005|HXLC|华夏银行理财|hxyhlc|huaxiayinhanglicai|BOND|||华夏"));
            // Term_ids end with a comma, so the filter '%2,%' matches A001 and A002 but not A003.
            data.Tables.Add(Table("CRM_Account", "Idb_key,Account,AccountName,PinYin,Term_ids",
                "A001|hx|华夏交易员|hxjyy|1,2,Bill,",
                "A002|hx2|华夏二|hxe|2,",
                "A003|zs|张经纪|zjj|3,"));
            // 112233 is listed in two markets. Together with 201233 this gives three bonds whose
            // code ends in 233.
            data.Tables.Add(Table("Bond", "BondID,ShortName,pinYin,pinYinFull,ListedMarket",
                "112233.IB|21华夏01|21hx01|21huaxia01|CIB",
                "112233.SH|21华夏01|21hx01|21huaxia01|SSE",
                "136001.SH|16华夏02|16hx02|16huaxia02|SSE",
                "000118.SZE|国开1801|gk1801|guokai1801|SZE",
                "201233.IB|20国债33|20gz33|20guozhai33|CIB"));
            HostExample.Program.Publish(data);
        }

        private static DataTable Table(string name, string columns, params string[] rows)
        {
            DataTable table = new DataTable(name);
            foreach (string column in columns.Split(','))
                table.Columns.Add(column);
            // Split yields a string array that fills the columns in order, so each row needs
            // exactly as many parts as there are columns.
            foreach (string row in rows)
                table.Rows.Add(row.Split('|'));
            return table;
        }

        private static string[] Ids(IEnumerable<Model.Base.BondsInfoPo> bonds) => bonds.Select(b => b.BondID).ToArray();

        private static string[] Keys(DataTable table, string column = "idbkey") => table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();

        [Fact]
        public void BondSearchFindsByName()
        {
            Assert.Equal(new[] { "000118.SZE" }, Ids(handler.GetBondsInfoPoNew("国开1801", 10)));
        }

        [Fact]
        public void OneBondByIdAndByCode()
        {
            Assert.Equal("国开1801", handler.GetBondsInfoPoOne("000118.SZE").ShortName);
            Assert.Equal("SSE", handler.GetBondsInfoByCode("112233.SH").ListedMarket);
            Assert.Null(handler.GetBondsInfoByCode("112233"));
        }

        [Fact]
        public void QuoteDeskBondSearchReportsTheStageThatAnswered()
        {
            // The out flag reports which search stage answered: 1 for the code 112233, 2 for the
            // pinyin gk1801, 3 for the partial code 0011.
            Assert.Equal(new[] { "112233.IB", "112233.SH" }, Ids(handler.GetBondsInfoPoByCon("112233", 10, out int flag)));
            Assert.Equal(1, flag);
            Assert.Equal(new[] { "000118.SZE" }, Ids(handler.GetBondsInfoPoByCon("gk1801", 10, out flag)));
            Assert.Equal(2, flag);
            Assert.Equal(new[] { "000118.SZE" }, Ids(handler.GetBondsInfoPoByCon("0011", 10, out flag)));
            Assert.Equal(3, flag);
        }

        [Fact]
        public void ContactSearch()
        {
            Assert.Equal(new[] { "T001" }, Keys(handler.SearchContact("huang", 10)));
            // InstTraderName is expected as institution name followed by the contact name in
            // parentheses.
            Assert.Equal("华夏银行(黄晓)", handler.GetContactByContactName("黄晓", 10).Single().InstTraderName);
        }

        [Fact]
        public void InstitutionsAndTradersOfABrokerHoldEachTraderOnce()
        {
            var traders = handler.GetInstIdsByBrokerId("B001");
            // B001 is in C001's managers in both its rows and in C002's. Only two pairs remain
            // because InstTraderInfo compares by value.
            Assert.Equal(2, traders.Count);
            Assert.Contains(traders, t => t.InstId == "I001" && t.TraderId == "C001");
            Assert.Contains(traders, t => t.InstId == "I002" && t.TraderId == "C002");
        }

        [Fact]
        public void InstitutionSearch()
        {
            Assert.Equal(new[] { "I005" }, Keys(handler.SearchInst("HXLC")));
            Assert.Equal("ZSYH", handler.GetInstByIdbKey("I003").instcode);
        }

        [Fact]
        public void BrokerAccountSearch()
        {
            Assert.Equal(new[] { "A001", "A002" }, Keys(handler.SearchBroker2("华夏", 10), "Idb_key"));
        }

        [Fact]
        public void LongerConditionIntersectsWindowsThenChecksCaseSensitively()
        {
            Assert.Equal(new[] { "112233.IB", "112233.SH" }, Ids(handler.GetBondsInfoPo("21hx01", 10)));
            // The index keys are lowercase, but the final match is case-sensitive, so 21HX01 finds
            // nothing.
            Assert.Empty(handler.GetBondsInfoPo("21HX01", 10));
        }

        [Fact]
        public void ThreeCharacterConditionReturnsTheWholeWindow()
        {
            // The window hx0 holds three bonds, and all of them come back even though the cap is
            // 1.
            Assert.Equal(new[] { "112233.IB", "112233.SH", "136001.SH" }, Ids(handler.GetBondsInfoPo("hx0", 1)));
        }

        [Fact]
        public void ShortConditionIsCappedAtResultNum()
        {
            // A condition shorter than three characters has no window, and its result is cut to
            // the cap of 2.
            Assert.Equal(2, handler.GetBondsInfoPo("hx", 2).Count);
        }

        [Fact]
        public void BondSearchThatFailsOnEveryRetryReturnsNothing()
        {
            var byCode = (ConcurrentDictionary<string, Model.Base.BondsInfoPo>)CRMDataHandler.Instance.Application.GetObject("2_BondByCode");
            // The new bond exists only in 2_BondByCode, not in 2_Bond or ConstIndex.
            byCode["999999.IB"] = new Model.Base.BondsInfoPo { BondID = "999999.IB" };
            Assert.Empty(handler.GetBondsInfoPo("hx", 10));
        }

        [Fact]
        public void ThreeCodeIndexAndScanGiveTheSameBonds()
        {
            string[] expected = { "201233.IB", "112233.IB", "112233.SH" };
            Assert.Equal(expected, Ids(handler.GetBondsInfoPoNew("233", 3)));
            // At 3 the code search uses BondIndexThree; 0 forces the other path, which must give
            // the same bonds in the same order.
            LocalEnv.ConfInfo.CacheDigitLength = 0;
            Assert.Equal(expected, Ids(handler.GetBondsInfoPoNew("233", 3)));
        }

        [Fact]
        public void ThreeCodeSearchIsFilledUpFromTheGeneralSearch()
        {
            Assert.Equal(new[] { "112233.IB", "112233.SH" }, Ids(handler.GetBondsInfoPoNew("hx0", 2)));
            Assert.Equal(new[] { "201233.IB", "112233.IB", "112233.SH" }, Ids(handler.GetBondsInfoPoNew("233", 5)));
        }

        [Fact]
        public void ExactMatchComesBeforeFuzzy()
        {
            Assert.Equal(new[] { "I001" }, Keys(handler.SearchInst3("华夏银行", 10)));
            Assert.Single(handler.SearchInst3("zs", 1).Rows);
            Assert.Equal(new[] { "I001" }, Keys(handler.SearchInst4("华夏银行", 10)));
            // hx equals A001's Account exactly, so the fuzzy hit A002 (hx2) is left out. 华夏 has no
            // exact match, so both A001 and A002 come back.
            Assert.Equal(new[] { "A001" }, Keys(handler.SearchBroker3("hx", 10), "Idb_key"));
            Assert.Equal(new[] { "A001", "A002" }, Keys(handler.SearchBroker3("华夏", 10), "Idb_key"));
        }

        [Fact]
        public void FuzzyInstitutionSearchSkipsEmptyAndAssetManagementNamesUnlessNothingIsLeft()
        {
            Assert.Equal(new[] { "I003" }, Keys(handler.SearchInst4("招商", 10)));
            Assert.Equal(new[] { "I002" }, Keys(handler.SearchInst4("资管", 10)));
        }

        [Fact]
        public void CapsOfTheSqlSearches()
        {
            // A cap of -1 returns all five institutions and 0 returns none. The broker search with
            // 0 still returns both matching rows.
            Assert.Equal(5, handler.SearchInstBySql("taglist like '%BOND%'", -1).Rows.Count);
            Assert.Empty(handler.SearchInstBySql("taglist like '%BOND%'", 0).Rows);
            Assert.Equal(2, handler.SearchBrokerBySql("Term_ids like '%2,%'", 0).Rows.Count);
        }

        [Fact]
        public void BadFilterGivesAnEmptyTableWhereCaughtAndThrowsFromSearchInst4()
        {
            Assert.Empty(handler.SearchInstBySql("idbkey =", 5).Rows);
            Assert.Empty(handler.SearchInst2("a*b", 10).Rows);
            // The malformed filters give empty tables from the searches that catch the error, but
            // SearchInst4 lets the exception through.
            Assert.ThrowsAny<Exception>(() => handler.SearchInst4("a*b", 10));
        }

        [Fact]
        public void ApostropheInAValueStillMatches()
        {
            // The apostrophe in O'Neil must still match I003's contact.
            Assert.Equal(new[] { "T003" }, Keys(handler.GetContactByInstIdAndContactName("I003", "O'Neil")));
        }

        [Fact]
        public void ContactsByInstitutionNameAreJoinedToTheirInstitution()
        {
            // 华夏 matches both I001 and I005, but only I001 has contacts, and C001's two rows
            // collapse into one.
            var contact = handler.GetContactByInstName("华夏", 10).Single();
            Assert.Equal("华夏银行(黄晓)", contact.InstTraderName);
            Assert.Equal("I001", contact.InstIdbKey);
        }

        [Fact]
        public void BillInstitutionSearchPutsTheFirstPassBeforeTheSecond()
        {
            string[] keys = Keys(handler.SearchBillInst("行"));
            Assert.Equal(3, keys.Length);
            // Three bill institutions are expected, with I003 first.
            Assert.Equal("I003", keys[0]);
        }
    }
}
