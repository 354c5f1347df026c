/*
 * Answers bond and CRM lookups against in-memory data that the host publishes through
 * IForm.GetObject under share keys: bond dictionaries and DataTables of contacts, institutions and
 * accounts. One shared instance is reached through Instance, and its Application must be set
 * before queries run. Bond searches mix a three-character index in ConstIndex with direct
 * dictionary scans and retry on exceptions, and GetBondsInfoPoNew routes a query by its length.
 * Most table searches lock the table's Rows.SyncRoot, run a filter expression through
 * DataTable.Select and copy the matches into a schema clone, so callers get detached rows. The two
 * single-row institution lookups return the table's own rows instead. Filter values are
 * quote-escaped or have quotes stripped before formatting, and most searches log a bad filter and
 * return an empty table.
 */
using RALMETEC.Common.Model.Base;
using RALMETEC.Common.Model.CRM;
using RALMETEC.Common.Utils;
using RALMETEC.Frame.Plugin.WindowsPlugin;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace RALMETEC.Common.CRM
{
    /// <summary>
    /// 查询接口
    /// </summary>
    public class CRMDataHandler : ICRMDataHandler
    {
        /// <summary>
        /// 查询instance
        /// </summary>
        private static ICRMDataHandler crmDataSearchImpl = new CRMDataHandler();

        /// <summary>
        /// 查询实力
        /// </summary>
        public static ICRMDataHandler Instance
        {
            get
            {
                // Returns the one instance built by the static initializer; the constructor is
                // private, so outside code always gets this object and shares its Application.
                return crmDataSearchImpl;
            }
        }
        /// <summary>
        /// 初始化实例
        /// </summary>
        private CRMDataHandler()
        {

        }

        /// <summary>
        /// Host form whose GetObject supplies the objects read by share key; most query methods use
        /// it without a null check, so it must be assigned before they are called.
        /// </summary>
        public IForm Application { get; set; }

        /// <summary>
        /// 转义筛选表达式中的单引号
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // Doubles each single quote so the value stays one string literal inside a DataTable
            // filter, e.g. a'b becomes a''b; null stays null, and string.Format then inserts it as
            // empty text.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 查询数据信息
        /// </summary>
        /// <param name="condition">条件</param>
        /// <param name="resultNum">结果数量</param>
        /// <returns>返回结果</returns>
        public List<BondsInfoPo> GetBondsInfoPo(string condition, int resultNum)
        {
            // Starts empty, so blank input, a missing share key or a missing Application all
            // return an empty list, never null.
            List<BondsInfoPo> resultList = new List<BondsInfoPo>();
            if (string.IsNullOrWhiteSpace(condition))
                return resultList;
            int errorCountMax = 100;
            // Any exception, such as a shared dictionary changing mid-enumeration, causes up to
            // 100 retries with a 20 ms pause each, about 2 s at most. Each retry starts from an
            // empty list. Only the final failure is logged as an error, and an empty list is returned.
            for (int iError = 0; iError < errorCountMax; iError++)
            {
                try
                {
                    // The Bond key is only checked for presence here; the trigram path reads
                    // ConstIndex.BondIndex and the short path reads the BondByCode object.
                    string bondShareKey = this.GetPluginShareKey(EPluginShareKey.Bond);
                    if (string.IsNullOrWhiteSpace(bondShareKey) || this.Application == null)
                        return resultList;
                    // cache gets the bonds under the first trigram only and becomes the result
                    // when the condition has exactly three characters.
                    List<BondsInfoPo> cache = new List<BondsInfoPo>();
                    //先查相同专案再查全新列表，确保估价前就正确的专案
                    List<BondsInfoPo> newCache = new List<BondsInfoPo>();
                    // dicArray collects one index dictionary per trigram window found in
                    // ConstIndex.BondIndex; windows missing from the index are skipped and do not
                    // narrow the result.
                    List<Dictionary<string, BondsInfoPo>> dicArray = new List<Dictionary<string, BondsInfoPo>>();
                    // Three or more characters use the trigram index; one or two characters go to
                    // the scan in the else branch.
                    if (condition.Length >= 3)//相同专案 前三码查询
                    {
                        // Slides a three-character window over the condition, e.g. 'abcde' gives
                        // 'abc', 'bcd', 'cde'. Index lookups are lowercased, while the later
                        // Contains checks use the condition as given and are case sensitive.
                        for (int i = 3; i <= condition.Length; i++)
                        {
                            string con = condition.Substring(i - 3, 3);
                            if (ConstIndex.BondIndex.TryGetValue(con.ToLower(), out var dic))
                            {
                                // Only the first window fills cache; later windows only join
                                // dicArray for the intersection.
                                if (i > 3)
                                {
                                    dicArray.Add(dic);
                                }
                                else
                                {
                                    dicArray.Add(dic);
                                    foreach (var bond in dic)
                                    {
                                        cache.Add(bond.Value);
                                    }
                                }
                            }

                        }
                        // With more than three characters, the result is the intersection of all
                        // found windows, followed by a substring check on the whole condition.
                        if (condition.Length > 3)
                        {
                            // Starts the intersection from the smallest dictionary so the outer
                            // loop visits the fewest candidates; e.g. sizes 500, 40 and 120 give
                            // 40 candidates, each checked by BondID key against every dictionary.
                            if (dicArray.Count > 0)//取量最小的字典
                            {
                                Dictionary<string, BondsInfoPo> miniDic = dicArray[0];
                                for (int j = 0; j < dicArray.Count; j++)
                                {
                                    if (j == 0)
                                    {
                                        miniDic = dicArray[0];
                                    }
                                    else
                                    {
                                        if (miniDic.Count > dicArray[j].Count)
                                            miniDic = dicArray[j];
                                    }
                                }
                                foreach (var bond in miniDic.Values)//取交集
                                {
                                    bool flag = true;

                                    foreach (Dictionary<string, BondsInfoPo> dic in dicArray)
                                    {
                                        // The index dictionaries are looked up by BondID here; a
                                        // bond missing from any window's dictionary is dropped.
                                        if (!dic.ContainsKey(bond.BondID))
                                        {
                                            flag = false;
                                            break;
                                        }
                                    }

                                    if (flag)
                                    {
                                        // The intersection only proves that each trigram occurs
                                        // somewhere; this check requires the full condition as a
                                        // contiguous substring of the code, the short name or
                                        // either pinyin field.
                                        if (bond.BondID.Contains(condition) || bond.ShortName.Contains(condition)|| bond.pinYin.Contains(condition) || bond.pinYinFull.Contains(condition))
                                            newCache.Add(bond);
                                    }
                                }
                            }
                            // No resultNum cap is applied on this path; the whole match set is
                            // returned.
                            if (newCache.Count > 0)
                            {
                                // The second OrderBy becomes the primary key and, being stable,
                                // keeps the BondID-length order among equal ListedMarket values,
                                // so results group by market with shorter codes first in each
                                // group.
                                resultList = newCache.OrderBy(k => k.BondID.Length).OrderBy(k => k.ListedMarket).ToList();
                            }
                        }
                        else
                        {
                            // With exactly three characters the first window's whole dictionary is
                            // returned, sorted the same way and without the substring check; a
                            // window not found in the index leaves it empty.
                            if (cache.Count > 0)
                            {
                                resultList = cache.OrderBy(k => k.BondID.Length).OrderBy(k => k.ListedMarket).ToList();
                            }
                        }
                    }
                    else //三个码以下 用bondcode查
                    {
                        // One or two characters scan the BondByCode dictionary directly, since the
                        // index is looked up with three-character keys.
                        var bondByCodeShareKey = this.GetPluginShareKey(EPluginShareKey.BondByCode);
                        var allBond = (ConcurrentDictionary<string, BondsInfoPo>)this.Application.GetObject(bondByCodeShareKey);
                        if (allBond != null)
                        {
                            int count = 0;
                            // Stops once resultNum matches are collected. Order follows the
                            // dictionary's enumeration with no sorting, and a resultNum of zero or
                            // less returns nothing.
                            foreach (var item in allBond)
                            {
                                if (count >= resultNum)
                                    break;
                                if (item.Value.BondID.Contains(condition) || item.Value.ShortName.Contains(condition)|| item.Value.pinYin.Contains(condition) || item.Value.pinYinFull.Contains(condition))
                                {
                                    count++;
                                    resultList.Add(item.Value);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Clearing drops the partial matches of the failed attempt so the retry starts
                    // fresh.
                    resultList.Clear();
                    Thread.Sleep(20);
                    LogHelper.Debug(string.Format("查询重试{0}次", iError + 1));
                    if (iError == errorCountMax - 1)
                    {
                        LogHelper.Error(ex);
                    }
                    continue;
                }
                // Reached only when the try block completes, so the loop ends after the first
                // successful pass.
                break;
            }
            return resultList;
        }

        /// <summary>
        /// 查询数据信息3码形式
        /// </summary>
        public List<BondsInfoPo> GetBondsInfoPo3(string condition, int resultNum)
        {
            // Only a condition of exactly three characters is served; anything else returns an
            // empty list.
            List<BondsInfoPo> result = new List<BondsInfoPo>();
            if (string.IsNullOrEmpty(condition))
            {
                return result;
            }
            if (condition.Count() != 3)
            {
                return result;
            }
            // The BondByCode key and Application are checked before the loop, though the indexed
            // branch below does not use them.
            string bondShareKey = this.GetPluginShareKey(EPluginShareKey.BondByCode);
            if (string.IsNullOrWhiteSpace(bondShareKey) || this.Application == null)
                return result;
            // Same retry scheme as GetBondsInfoPo: up to 100 attempts 20 ms apart, with only the
            // last failure logged as an error.
            int errorCountMax = 100;
            for (int iError = 0; iError < errorCountMax; iError++)
            {
                try
                {
                    // CacheDigitLength picks the source: at three or more a prebuilt
                    // three-character index answers the query, and below three the BondByCode
                    // dictionary is scanned.
                    if (LocalEnv.ConfInfo.CacheDigitLength >= 3)
                    {
                        // The lookup uses the condition unchanged, without lowercasing; an absent
                        // key returns an empty list and does not fall back to the scan.
                        if (!ConstIndex.BondIndexThree.TryGetValue(condition, out var dic))
                        {
                            return result;
                        }
                        //匹配search3
                        Stopwatch stopwatch = new Stopwatch();
                        stopwatch.Start();
                        // Sorted by code length, then ListedMarket, then BondID descending; e.g.
                        // equal-length codes A100 and A200 in the same market come out A200 first.
                        var orderByResult = dic.Values.OrderBy(k => k.BondID.Length).ThenBy(k => k.ListedMarket).ThenByDescending(k => k.BondID);
                        if (orderByResult != null && orderByResult.Count() > 0)
                        {
                            int count = 0;
                            foreach (var k in orderByResult)
                            {
                                // Takes the first resultNum items of the sorted order; resultNum
                                // of zero or less yields none.
                                if (count >= resultNum)
                                {
                                    break;
                                }
                                result.Add(k);
                                count++;
                            }
                        }

                        stopwatch.Stop();
                        // Logs the key, index size, number found and elapsed milliseconds for each
                        // indexed lookup.
                        LogHelper.Info($"ConstIndex.BondIndex search3 key={condition};listcount ={dic.Count}; findCount={result.Count} time ={stopwatch.ElapsedMilliseconds}");
                    }
                    else
                    {
                        //不匹配search3
                        ConcurrentDictionary<string, BondsInfoPo> allBond = (ConcurrentDictionary<string, BondsInfoPo>)this.Application.GetObject(bondShareKey);
                        // A missing BondByCode object returns an empty list at once instead of
                        // retrying.
                        if (allBond == null)
                        {
                            return result;
                        }
                        // Matches keys whose part before the first dot ends with the condition,
                        // e.g. key X12345.YZ matches 345. This is a suffix test on that part, not
                        // a substring test, and it uses the same three-level ordering as the
                        // indexed branch.
                        var orderByResult = allBond.Where(d => getBondCodeNO(d.Key).EndsWith(condition)).OrderBy(k => k.Value.BondID.Length).ThenBy(k => k.Value.ListedMarket).ThenByDescending(k => k.Value.BondID);
                        if (orderByResult != null && orderByResult.Count() > 0)
                        {
                            int count = 0;
                            foreach (var k in orderByResult)
                            {
                                if (count >= resultNum)
                                {
                                    break;
                                }
                                result.Add(k.Value);
                                count++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Thread.Sleep(20);
                    LogHelper.Debug(string.Format("查询重试{0}次", iError + 1));
                    if (iError == errorCountMax - 1)
                    {
                        LogHelper.Error(ex);
                    }
                    continue;
                }
                break;
            }
            return result;
        }

        /// <summary>
        /// 获取元素编码前面的没有交易所的编码
        /// </summary>
        /// <param name="bondCode"></param>
        /// <returns></returns>
        private string getBondCodeNO(string bondCode)
        {
            // Null or empty gives an empty string, which never ends with a three-character
            // condition.
            if (string.IsNullOrEmpty(bondCode))
            {
                return string.Empty;
            }

            // Keeps the text before the first dot: ABC.DE and ABC.DE.F both give ABC, and a code
            // with no dot is returned whole.
            return bondCode.Split('.')[0];
        }

        /// <summary>
        /// 获取匹配的债券列表
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        public List<BondsInfoPo> GetBondsInfoPoNew(string condition, int resultNum)
        {
            // A null or empty condition returns an empty list without running either search.
            List<BondsInfoPo> result = new List<BondsInfoPo>();
            if (string.IsNullOrEmpty(condition))
            {
                return result;
            }
            // A three-character condition uses the three-code index first. If that gives fewer
            // than resultNum results, the general search fills the remainder with bonds that are
            // not already listed.
            if (condition.Count() == 3)////3码查询优先级前三码，无数据再匹配全码
            {
                Stopwatch stopwatchW = new Stopwatch();
                stopwatchW.Start();
                // Three-code hits come first in the result and keep their index ordering.
                result = this.GetBondsInfoPo3(condition, resultNum);
                stopwatchW.Stop();
                LogHelper.Info("===========333费时间：" + stopwatchW.ElapsedMilliseconds.ToString());
                if (result.Count < resultNum)//前三码数据未查询到，全码匹配
                {
                    // Start resumes the stopwatch without resetting it, so the second logged time
                    // also includes the first search's time.
                    stopwatchW.Start();
                    // The general search runs with the same resultNum, and its results are
                    // filtered by BondID below, so the final list can still hold fewer than
                    // resultNum items.
                    List<BondsInfoPo> bondsInfoList = this.GetBondsInfoPo(condition, resultNum);
                    stopwatchW.Stop();
                    LogHelper.Info("===========1111费时间：" + stopwatchW.ElapsedMilliseconds.ToString());
                    foreach (var k in bondsInfoList)
                    {
                        if (result.Count >= resultNum)
                        {
                            break;
                        }
                        // Skips bonds already returned by the three-code search, compared by
                        // BondID; List.Exists makes this a linear check for each candidate.
                        if (!result.Exists(b => b.BondID == k.BondID))
                            result.Add(k);
                    }
                }
            }
            else
            {
                Stopwatch stopwatchW = new Stopwatch();
                stopwatchW.Start();
                // Other lengths go straight to the general search, whose list is not capped at
                // resultNum when the condition has more than three characters.
                result = this.GetBondsInfoPo(condition, resultNum);
                stopwatchW.Stop();
                LogHelper.Info("===========2222费时间：" + stopwatchW.ElapsedMilliseconds.ToString());
            }
            return result;
        }

        /// <summary>
        /// 查询数据信息
        /// </summary>
        /// <param name="condition">债券唯一ID</param>
        /// <returns>查询结果</returns>
        public BondsInfoPo GetBondsInfoPoOne(string condition)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return null;
            }
            BondsInfoPo po = null;
            var shareKey = this.GetPluginShareKey(EPluginShareKey.Bond);

            // Blocks the calling thread, polling every 100 ms with no timeout, until the host has
            // published a non-empty Bond object; the cast needs it to be a Dictionary<string,
            // BondsInfoPo>.
            while (this.Application.GetObject(shareKey) == null || ((Dictionary<string, BondsInfoPo>)this.Application.GetObject(shareKey)).Count == 0)
            {
                Thread.Sleep(100);
            }

            // A hit needs a key containing the condition case-insensitively and a BondID exactly
            // equal to it; the dictionary is scanned in full and the first hit in enumeration
            // order is returned, or null if there is none.
            var list = ((Dictionary<string, BondsInfoPo>)this.Application.GetObject(shareKey)).Where(d => d.Key.ToLower().Contains(condition.ToLower()) && d.Value.BondID == condition).ToList();
            if (list != null && list.Count() > 0)
            {
                po = list.First().Value;
            }
            return po;
        }

        /// <summary>
        /// 根据Code查询债券信息
        /// </summary>
        /// <param name="condition">债券代码</param>
        public BondsInfoPo GetBondsInfoByCode(string condition)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return null;
            }
            var bondByCodeShareKey = this.GetPluginShareKey(EPluginShareKey.BondByCode);

            // Waits with 20 ms polls and no timeout until BondByCode is published and non-empty,
            // then does one exact key lookup.
            while (this.Application.GetObject(bondByCodeShareKey) == null || ((ConcurrentDictionary<string, BondsInfoPo>)this.Application.GetObject(bondByCodeShareKey)).Count == 0)
            {
                Thread.Sleep(20);
            }
            ConcurrentDictionary<string, BondsInfoPo> allBond = (ConcurrentDictionary<string, BondsInfoPo>)this.Application.GetObject(bondByCodeShareKey);
            BondsInfoPo result;
            // A code that is not present gives null; TryGetValue on the ConcurrentDictionary needs
            // no extra lock.
            if (allBond.TryGetValue(condition, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// 查询数据信息（每次匹配对应的代码、全称、简称、拼音）
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="resultNum"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public List<BondsInfoPo> GetBondsInfoPoByCon(string condition, int resultNum, out int flag)
        {
            // flag reports which tier supplied the list: 1 for an exact code, 2 for an exact short
            // name or pinyin, 3 for a code substring.
            flag = 0;
            List<BondsInfoPo> resultList = new List<BondsInfoPo>();
            var shareKey = this.GetPluginShareKey(EPluginShareKey.Bond);
            var dict = (Dictionary<string, BondsInfoPo>)this.Application.GetObject(shareKey);
            IEnumerable<KeyValuePair<string, BondsInfoPo>> data = null;
            // The lock covers building and enumerating the deferred LINQ queries, so the Any()
            // checks and the final foreach all read the dictionary while it is held. It only
            // excludes other code that locks the same dictionary object.
            lock (dict)
            {
                //首先根据完全匹配查询
                var all = dict.Where(o => o.Value.BondID == condition || (!string.IsNullOrEmpty(o.Value.BondID) ? o.Value.BondID.LastIndexOf('.') != -1 ? o.Value.BondID.Substring(0, o.Value.BondID.LastIndexOf('.')) : o.Value.BondID : "") == condition)
                   .OrderBy(k => k.Value.ListedMarket).OrderBy(k => k.Value.BondID.Length);
                // Tier 1 matches BondID exactly, or BondID with its last dot suffix removed, e.g.
                // condition ABC matches ABC and ABC.DE. The later OrderBy is primary, so shorter
                // codes come first, then ListedMarket breaks ties.
                if (all != null && all.Any())
                {
                    flag = 1;
                    data = all;
                }
                if (flag == 0)
                {
                    // Tier 2 runs only when tier 1 found nothing and needs a whole-field,
                    // case-sensitive match on ShortName, pinYin or pinYinFull.
                    var shortNamePinyin = dict.Where(o => o.Value.ShortName == condition || o.Value.pinYin == condition || o.Value.pinYinFull == condition).OrderBy(k => k.Value.ListedMarket).OrderBy(k => k.Value.BondID.Length);
                    if (shortNamePinyin != null && shortNamePinyin.Any()) //匹配简称拼音
                    {
                        flag = 2;
                        data = shortNamePinyin;
                    }
                }
                // Tier 3 is a case-insensitive substring match on BondID and is chosen whenever
                // the earlier tiers are empty, even if it matches nothing.
                if (flag == 0) //then 因造成占用时间过长，故去掉前一个配置字段匹配（全称/ 简称 / 拼音）
                {
                    flag = 3;
                    data = dict.Where(d => d.Value.BondID.ToLower().Contains(condition.ToLower())).OrderBy(k => k.Value.ListedMarket).OrderBy(k => k.Value.BondID.Length);//再排序解决000118和000118.SZE查不到问题,2022/4/11  
                }
                if (flag == 0)
                {
                    flag = 4;
                    data = dict.Where(d => d.Value.ShortName.ToLower().Contains(condition.ToLower()) || d.Value.pinYin.ToLower().Contains(condition.ToLower()) || d.Value.pinYinFull.ToLower().Contains(condition.ToLower())).OrderBy(k => k.Value.ListedMarket).OrderBy(k => k.Value.BondID.Length);//修改前做了order by 属性排序，后被的关键字查询也有order by排序，性能有降低，故去掉by 关键字
                }
                var count = 0;
                // Copies at most resultNum entries from the chosen tier; resultNum of zero or less
                // gives an empty list.
                foreach (var item in data)
                {
                    if (count >= resultNum)
                        break;
                    resultList.Add(item.Value);
                    count++;
                }
            }
            return resultList;
        }

        /// <summary>
        /// 获取指定名称的表
        /// </summary>
        /// <param name="name">表编号</param>
        private DataTable GetDataTable(int pluginKey, string name)
        {
            // Reads the table published under pluginKey_name, e.g. (1, "CRM_Contact") reads key
            // 1_CRM_Contact; a missing object gives null, and an object that is not a DataTable
            // makes the cast throw.
            string key = this.GetPluginShareKey(pluginKey, name);
            return (DataTable)this.Application.GetObject(key);
        }

        private DataTable GetDataTable(EPluginShareKey pluginShareKey)
        {
            string key = this.GetPluginShareKey(pluginShareKey);

            // An empty table is returned only when Application is null; if Application exists but
            // holds nothing under the key, the result is null.
            DataTable result = new DataTable();

            if (this.Application != null)
            {
                result = (DataTable)this.Application.GetObject(key);
            }

            return result;
        }

        /// <summary>
        /// 返回Key
        /// </summary>
        private string GetPluginShareKey(int pluginKey, string name)
        {
            return string.Format("{0}_{1}", pluginKey, name);
        }

        /// <summary>
        /// 返回Key
        /// </summary>
        private string GetPluginShareKey(EPluginShareKey pluginShareKey)
        {
            // The prefix is the enum's integer value divided by ten and floored, followed by the
            // member name; e.g. a member Foo with value 23 yields 2_Foo.
            return string.Format("{0}_{1}", Math.Floor((int)pluginShareKey / 10d), pluginShareKey);
        }

        public HashSet<InstTraderInfo> GetInstIdsByBrokerId(string brokerId)
        {
            HashSet<InstTraderInfo> instIds = new HashSet<InstTraderInfo>();
            // Reads the contact table through the name-based key and scans every row while holding
            // the rows' SyncRoot.
            DataTable table = this.GetDataTable(1, "CRM_Contact");
            lock (table.Rows.SyncRoot)
            {
                foreach (DataRow datarow in table.Rows)
                {
                    var managersObj = datarow["managers"];
                    // A row qualifies when its managers text contains brokerId as a substring; a
                    // DBNull managers value renders as empty text and matches only an empty
                    // brokerId.
                    if (managersObj != null && managersObj.ToString().Contains(brokerId))
                    {
                        // Each qualifying row becomes one InstTraderInfo holding the row's instid
                        // and its contact id.
                        instIds.Add(new InstTraderInfo()
                        {
                            InstId = datarow["instid"].ToString()
                            ,
                            TraderId = datarow["id"].ToString()
                        });
                    }
                }
            }
            return instIds;
        }

        /// <summary>
        /// 通过InstId和ContactName从联系人表查询联系人信息
        /// </summary>
        public DataTable GetContactByInstIdAndContactName(string instId, string contactName)
        {
             
            // Both values are escaped and compared with '=', so the filter needs an exact instid
            // and an exact namecn, and only one row is returned.
            string sql = "instid = '" + EscapeFilterValue(instId) + "' and namecn = '" + EscapeFilterValue(contactName) + "'";
            return this.SearchContactBySql(sql, 1);
        }

        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="sql">sql 语句</param>
        /// <returns>查询结果</returns>
        public DataTable SearchContactBySql(string sql, int resultNum)
        {
            string key = this.GetPluginShareKey(1, "CRM_Contact");
            DataTable result = (DataTable)this.Application.GetObject(key);

            // Clone copies the schema without any rows, so the result has the contact columns and
            // comes back empty on any failure.
            DataTable result3 = result.Clone();//条件查询
            // Holding the shared Rows.SyncRoot keeps the select and the row copies in one critical
            // section with other code that locks it.
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Select runs the filter eagerly and throws on a malformed expression, which
                    // is caught below. Rows are then ordered by namecn length, shortest first,
                    // with DBNull names counting as length zero, and limited to resultNum.
                    result2 = result.Select(sql).OrderBy(o => o["namecn"].ToString().Length).Take(resultNum);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                // ImportRow copies each row with its values into the clone, so callers get rows
                // detached from the shared table; the deferred ordering and Take also run here,
                // still inside the lock.
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询结果</returns>
        public DataTable SearchContact(string condition, int num)
        {
            string key = this.GetPluginShareKey(1, "CRM_Contact");
            DataTable result = (DataTable)this.Application.GetObject(key);

            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Requires biztype to contain BNC and the escaped condition to be a substring
                    // of namecn, pinyin or pinyinfull; with no ordering, the first num rows in
                    // table order are taken.
                    result2 = result.Select(string.Format("biztype like '%BNC%' and (namecn like '%{0}%'  or pinyin like '%{0}%' or pinyinfull like '%{0}%')", EscapeFilterValue(condition))).Take(num);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }

            }
            return result3;

        }

        /// <summary>
        /// 根据条件查询数据，根据insid查询
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询结果</returns>
        public DataTable SearchContactByinstid(string condition, int resultNum)
        {
            string key = this.GetPluginShareKey(1, "CRM_Contact");
            DataTable result = (DataTable)this.Application.GetObject(key);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Exact instid match among BNC contacts; the first resultNum rows in table
                    // order are returned.
                    result2 = result.Select(string.Format("biztype like '%BNC%' and instid = '{0}'", EscapeFilterValue(condition))).Take(resultNum);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }

            }
            return result3;
        }

        /// <summary>
        /// 根据条件查询数据，根据条件查询
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>查询结果</returns>
        public DataTable SearchContactByIn(string condition, int resultNum)
        {
            string key = this.GetPluginShareKey(1, "CRM_Contact");
            DataTable result = (DataTable)this.Application.GetObject(key);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // condition goes into the IN list as-is, without escaping, so callers must
                    // pass quoted, comma-separated values such as 'A','B'; GetContactByInstName
                    // builds it in that form.
                    result2 = result.Select(string.Format("biztype like '%BNC%' and instid in ({0})", condition)).Take(resultNum);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }

            }
            return result3;
        }

        /// <summary>
        /// 根据报价取得联系人
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchQuoteContact(string condition)
        {
            string key = this.GetPluginShareKey(1, "CRM_Contact");
            DataTable result = (DataTable)this.Application.GetObject(key);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Same BNC substring match as SearchContact, but on namecn only and with a
                    // fixed cap of 10 rows.
                    result2 = result.Select(string.Format("biztype like '%BNC%' and namecn like '%{0}%'", EscapeFilterValue(condition))).Take(10);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }

            }
            return result3;

        }

        /// <summary>
        ///  根据报价--机构键，查找联系人
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchQuoteContactByinstid(string condition)
        {
            string key = this.GetPluginShareKey(1, "CRM_Contact");

            DataTable result = (DataTable)this.Application.GetObject(key);

            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;

                try
                {
                    // Exact instid match among BNC contacts, capped at a fixed 10 rows.
                    result2 = result.Select(string.Format("biztype like '%BNC%' and instid = '{0}'", EscapeFilterValue(condition))).Take(10);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }

            }
            return result3;

        }

        /// <summary>
        /// 根据联系人的名称查询，返回定义数据格式
        /// </summary>
        /// <param name="contactName"></param>
        /// <returns></returns>
        public List<DataGridDataPo> GetContactByContactName(string contactName, int resultNum)
        {
            // Quotes are removed outright here and SearchContact escapes again, so a'b is searched
            // as ab; a null name throws at Replace.
            contactName = contactName.Replace("'", "");

            DataTable tb = this.SearchContact(contactName, resultNum);
            List<DataGridDataPo> result = new List<DataGridDataPo>(tb.Rows.Count);
            //返回定义数据
            foreach (DataRow traderDr in tb.Rows)
            {
                // Maps each contact row to a grid item. InstTraderName is instname followed by the
                // trimmed namecn in parentheses, e.g. Inst and ' X ' give Inst(X), while
                // TraderName keeps the untrimmed text.
                DataGridDataPo item = new DataGridDataPo()
                {
                    InstTraderName = string.Format("{0}({1})", traderDr["instname"], (traderDr["namecn"]?.ToString() ?? "").Trim()),
                    IdbKey = traderDr["idbkey"]?.ToString() ?? "",
                    InstIdbKey = traderDr["instid"]?.ToString() ?? "",
                    TraderName = traderDr["namecn"]?.ToString() ?? "",
                    InstName = traderDr["instname"]?.ToString() ?? ""
                };
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// 根据机构的名称查询联系人，返回定义数据格式
        /// </summary>
        /// <param name="instName"></param>
        /// <returns></returns>
        public List<DataGridDataPo> GetContactByInstName(string instName, int resultNum)
        {
            // Quotes are stripped before the institution search, and the same text feeds
            // SearchInst4's filter.
            instName = instName.Replace("'", "");

            // SearchInst4 picks institutions by exact match first and falls back to a fuzzy match,
            // so exact hits keep fuzzy ones out.
            DataTable instTbArr = this.SearchInst4(instName, resultNum);
            List<DataGridDataPo> result = new List<DataGridDataPo>();

            if (instTbArr.Rows.Count > 0)
            {
                //循环机构数据
                StringBuilder sbInstId = new StringBuilder();
                // dicInst maps each institution idbkey to its first row, which later names the
                // contact's institution; a duplicate idbkey keeps the first row but still adds to
                // the ID list.
                Dictionary<string, DataRow> dicInst = new Dictionary<string, DataRow>();

                foreach (DataRow instDr in instTbArr.Rows)
                {
                    string instIdbkey = instDr["idbkey"]?.ToString() ?? "";

                    //拼接机构ID
                    sbInstId.Append(string.Format("'{0}',", instIdbkey));

                    if (!dicInst.ContainsKey(instIdbkey))
                    {
                        dicInst.Add(instIdbkey, instDr);
                    }
                }
                // Drops the trailing comma, e.g. 'A','B', becomes 'A','B', the IN list
                // SearchContactByIn expects; this runs only when at least one institution was
                // found, so the builder is never empty here.
                string strInstIdbkey = sbInstId.ToString().Substring(0, sbInstId.ToString().Length - 1);
                //通过联系人查询联系人
                DataTable instTraderTb = SearchContactByIn(strInstIdbkey, resultNum);
                if (instTraderTb.Rows.Count > 0)
                {
                    foreach (DataRow traderDr in instTraderTb.Rows)
                    {
                        string instId = traderDr["instid"]?.ToString() ?? "";
                        // Contacts whose instid is not among the found institutions are skipped.
                        if (dicInst.ContainsKey(instId))
                        {
                            // The institution name comes from GetInstName, which prefers
                            // bncshortnamelist over shortnamecn, rather than from the contact
                            // row's instname.
                            DataGridDataPo dataGridData = this.SetDataGridDataPo(GetInstName(dicInst[instId]), traderDr["namecn"]?.ToString() ?? "", traderDr["idbkey"]?.ToString() ?? "", traderDr["instid"]?.ToString() ?? "");

                            // Returns as soon as resultNum items are held; SearchContactByIn has
                            // already capped the rows at resultNum.
                            if (result.Count >= resultNum)
                                return result;
                            result.Add(dataGridData);
                        }
                    }
                }

                if (result.Count > resultNum)
                    result = result.Take(resultNum).ToList();

            }

            return result;
        }

        private string GetInstName(DataRow dr)
        {
            string retVal = string.Empty;
            if (dr == null)
            {
                return retVal;
            }
            // Uses bncshortnamelist when it is non-empty and otherwise shortnamecn; DBNull renders
            // as an empty string and so falls through to the second column.
            retVal = dr["bncshortnamelist"]?.ToString() ?? "";
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = dr["shortnamecn"]?.ToString() ?? "";
            }

            return retVal;
        }

        /// <summary>
        /// 通过配置列返回查询数据格式
        /// </summary>
        /// <param name="instname"></param>
        /// <param name="traderName"></param>
        /// <param name="traderIdbkey"></param>
        /// <param name="instid"></param>
        /// <returns></returns>
        private DataGridDataPo SetDataGridDataPo(string instname, string traderName, string traderIdbkey, string instid)
        {
            // Only InstTraderName uses the trimmed trader name; TraderName stores the value as
            // passed.
            return new DataGridDataPo()
            {
                InstTraderName = string.Format("{0}({1})", instname, traderName.Trim()),
                IdbKey = traderIdbkey,
                InstIdbKey = instid,
                TraderName = traderName,
                InstName = instname
            };
        }

        /// <summary>
        /// 根据条件查询机构
        /// </summary>
        /// <param name="sql">机构</param>
        public DataTable SearchInstBySql(string sql, int resultNum)
        {
            // The institution table comes through the enum key; when Application is null,
            // GetDataTable gives an empty table, so the search returns no rows.
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> drArray;
                try
                {
                    // A negative resultNum returns every match, while zero goes through Take(0)
                    // and returns none; in SearchBrokerBySql zero returns every match instead.
                    if (resultNum < 0)
                    {
                        drArray = result.Select(sql);
                    }
                    else
                    {
                        drArray = result.Select(sql).Take(resultNum);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                // Rows are copied into the clone inside the lock, as in the contact searches, so
                // the caller's table is detached.
                foreach (var item in drArray)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构包括现券机构
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchInst(string condition)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // BOND-tagged institutions whose shortnamecn, pinyin or instcode contains the
                    // condition, capped at a fixed 20 rows.
                    result2 = result.Select(string.Format("taglist like '%BOND%' and (shortnamecn like '%{0}%'  or pinyin like '%{0}%' or instcode like '%{0}%')", EscapeFilterValue(condition))).Take(20);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构包括现券机构
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchInst2(string condition, int resultNum)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Same as SearchInst without the instcode column, capped at resultNum instead
                    // of 20.
                    result2 = result.Select(string.Format("taglist like '%BOND%' and (shortnamecn like '%{0}%'  or pinyin like '%{0}%')", EscapeFilterValue(condition))).Take(resultNum);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构用于客户合作情况是不区分客户和非客户
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchInst3(string condition)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Adds pinyinfull and instbncshortname to the matched columns and stays capped
                    // at 20.
                    result2 = result.Select(string.Format("taglist like '%BOND%' and (shortnamecn like '%{0}%'  or pinyin like '%{0}%' or pinyinfull like '%{0}%' or instbncshortname like '%{0}%')", EscapeFilterValue(condition))).Take(20);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构包括现券机构,含有两个正常查询 精确和模糊查询
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchInst3(string condition, int resultNum)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    //精确查询
                    result2 = result.Select(string.Format("taglist like '%BOND%' and (shortnamecn = '{0}'  or pinyin = '{0}')", EscapeFilterValue(condition))).Take(resultNum);
                    // The fuzzy search runs only when the exact search on shortnamecn or pinyin
                    // returns nothing, so a single exact hit hides all partial matches.
                    if (result2.Count() == 0)
                    {
                        //模糊查询
                        result2 = result.Select(string.Format("taglist like '%BOND%' and (shortnamecn like '%{0}%'  or pinyin like '%{0}%')", EscapeFilterValue(condition))).Take(resultNum);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构用于客户合作情况这个是不区分客户与非客户。有两个正常查询，精确和模糊查询
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchInst4(string condition, int resultNum)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                // This method has no try block, so an exception from a malformed filter reaches
                // the caller.
                IEnumerable<DataRow> result2;
                //精确查询
                result2 = result.Select(string.Format("taglist like '%BOND%' and (bncshortnamelist = '{0}' or shortnamecn = '{0}'  or pinyin = '{0}' or pinyinfull = '{0}')", EscapeFilterValue(condition))).Take(resultNum);
                // Exact matches on any of the four name columns are imported directly, at most
                // resultNum; if there are none, the fuzzy search below runs without a row cap.
                if (result2.Count() == 0)
                {
                    //模糊查询
                    result2 = result.Select(string.Format("taglist like '%BOND%' and (bncshortnamelist like '%{0}%' or shortnamecn like '%{0}%'  or pinyin like '%{0}%' or pinyinfull like '%{0}%')", EscapeFilterValue(condition)));
                    if (result2.Count() > 0)
                    {
                        int count = 0;
                        foreach (var item in result2)
                        {
                            //添加判断 value 不能为null和空字符串
                            string shortnamecn = item["shortnamecn"]?.ToString() ?? "";
                            // Prefers rows whose shortnamecn is non-empty and does not contain 资管,
                            // importing up to resultNum; e.g. with resultNum 2 and fuzzy rows
                            // [empty name, P, Q, R], P and Q are imported.
                            if (count < resultNum && !string.IsNullOrEmpty(shortnamecn) && shortnamecn.IndexOf("资管") < 0)
                            {
                                result3.ImportRow(item);
                                count++;
                            }
                            // The check after the import ends the scan once the quota is filled;
                            // with resultNum 0 it stops on the first row.
                            if (count == resultNum)
                                break;
                        }
                        // If no row passes the preference filter, the first resultNum fuzzy rows
                        // are imported unfiltered, so a non-empty fuzzy match still fills the
                        // table when resultNum is positive.
                        if (count == 0)
                        {
                            result2 = result2.Take(resultNum);
                            foreach (var item in result2)
                            {
                                result3.ImportRow(item);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in result2)
                    {
                        result3.ImportRow(item);
                    }
                }
            }
            return result3;
        }

        /// <summary>
        /// 根据instid 查询出机构信息
        /// </summary>
        /// <param name="instid"></param>
        /// <returns></returns>
        public DataRow SearchInstByInstId(string instid)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataRow resdr = null;
            // When the table is missing or has no idbkey column, the method pauses 3 s once and
            // then goes on; there is no retry loop.
            if (result == null || !result.Columns.Contains("idbkey"))
            {
                Thread.Sleep(3000);
            }

            lock (result.Rows.SyncRoot)
            {
                // Exact idbkey match; Select returns the shared table's own rows, so the DataRow
                // handed back is live and changes to it alter the shared data.
                DataRow[] result2 = result.Select(string.Format("idbkey = '{0}'", EscapeFilterValue(instid)));
                // The first match in table order is returned, or null when nothing matches.
                if (result2.Count() > 0)
                {
                    resdr = result2[0];
                }
            }
            return resdr;
        }

        public DataRow SearchInstByInstIdAndInstName(string instid, string instname)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataRow resdr = null;
            lock (result.Rows.SyncRoot)
            {
                // Both idbkey and shortnamecn must match exactly; like SearchInstByInstId it
                // returns a live row of the shared table, or null, and has no try block.
                DataRow[] result2 = result.Select(string.Format("idbkey = '{0}'and shortnamecn = '{1}'", EscapeFilterValue(instid), EscapeFilterValue(instname)));
                if (result2.Count() > 0)
                {
                    resdr = result2[0];
                }
            }
            return resdr;
        }

        /// <summary>
        /// 报价查询机构
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchQuoteInst(string condition)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;

                try
                {
                    // BOND-tagged institutions whose shortnamecn contains the condition, at most
                    // 10 rows.
                    result2 = result.Select(string.Format("taglist like '%BOND%' and (shortnamecn like '%{0}%')", EscapeFilterValue(condition))).Take(10);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 报价查询机构
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchQuoteByIdbkey(string condition)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Exact idbkey among BOND-tagged institutions, at most 10 rows.
                    result2 = result.Select(string.Format("taglist like '%BOND%' and idbkey = '{0}'", EscapeFilterValue(condition))).Take(10);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;

        }

        /// <summary>
        /// 通过机构英文的币种名查询报价超市机构
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable SearchBillInst(string condition)
        {
            // Quotes and asterisks are removed rather than escaped, since '*' is a LIKE wildcard
            // and a wildcard in the middle of a pattern makes the filter throw; a null condition
            // formats as empty text and matches every bill-tagged row.
            if (!string.IsNullOrWhiteSpace(condition))
                condition = condition.Replace("'", "").Replace("*", "");
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Inst);
            DataTable result3 = result.Clone();//条件查询

            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2 = null;
                try
                {
                    // First set: bill-tagged institutions whose billshortnamelist contains the
                    // condition, with no row cap.
                    result2 = result.Select(string.Format("taglist like '%bill%' and  billshortnamelist like '%{0}%' ", condition));
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                if (result2 != null && result2.Count() > 0)
                {
                    foreach (var item in result2)
                    {
                        result3.ImportRow(item);
                    }
                }
                // DefaultView.ToTable builds a new table in shortnamecn order, so result3 now
                // refers to a sorted copy rather than the earlier clone.
                result3.DefaultView.Sort = "shortnamecn asc";
                result3 = result3.DefaultView.ToTable();
                // Second set: bill-tagged institutions matched on shortnamecn, pinyin or instcode,
                // built and sorted in a separate table.
                DataTable referenceTable = result.Clone();
                try
                {
                    result2 = result.Select(string.Format("taglist like '%bill%' and (shortnamecn like '%{0}%'"
                    + "or pinyin like '%{0}%' or instcode like '%{0}%')", condition));
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    // If the second select fails, the empty reference table is returned and the
                    // first set is discarded.
                    return referenceTable;
                }
                foreach (var item in result2)
                {
                    referenceTable.ImportRow(item);
                }
                referenceTable.DefaultView.Sort = "shortnamecn asc";
                referenceTable = referenceTable.DefaultView.ToTable();

                // Merge folds the second set into the first; rows already in result3 keep their
                // place at the front.
                result3.Merge(referenceTable);
            }
            return result3;
        }

        /// <summary>
        /// 根据条件查询经纪人账号
        /// </summary>
        /// <param name="sql">筛选条件</param>
        /// <param name="resultNum">结果数量，不大于0时返回全部</param>
        public DataTable SearchBrokerBySql(string sql, int resultNum)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Positive resultNum caps the rows; unlike SearchInstBySql, zero returns every
                    // match here.
                    if (resultNum > 0)
                    {
                        result2 = result.Select(sql).Take(resultNum);
                    }
                    else
                    {
                        result2 = result.Select(sql);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构
        /// </summary>
        /// <param name="matchName">报价经纪人账号</param>
        /// <param name="filterName">交易员名称</param>
        /// <returns></returns>
        public DataTable SearchBroker(string matchName, string filterName)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                // Both names have quotes removed inside the lock; a null argument throws before
                // any filtering.
                matchName = matchName.Replace("'", "");
                filterName = filterName.Replace("'", "");　　//SQL注入问题
                // Accounts whose Term_ids contains the text 2, and whose Account, AccountName or
                // PinYin contains matchName, excluding an AccountName equal to filterName; capped
                // at five rows, with no try block, so a bad filter throws to the caller.
                IEnumerable<DataRow> result2 = result.Select(string.Format("Term_ids like '%2,%' and (Account like '%{0}%' or AccountName like '%{0}%' " +
                    " or PinYin like '%{0}%') and AccountName <> '{1}'", matchName, filterName)).Take(5);
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构
        /// </summary>
        /// <param name="matchName">报价经纪人账号,交易员名称</param>
        /// <returns></returns>
        public DataTable SearchBroker2(string matchName, int resultNum)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                //去除特殊字符
                matchName = matchName.Replace("'", "");　　//SQL注入问题
                IEnumerable<DataRow> result2;
                try
                {
                    // Same broker match as SearchBroker without the exclusion, capped at resultNum
                    // and guarded by a try block.
                    result2 = result.Select(string.Format("Term_ids like '%2,%' and (Account like '%{0}%' or AccountName like '%{0}%' or PinYin like '%{0}%')", matchName)).Take(resultNum);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构（相同名称的，会重复显示）
        /// </summary>
        /// <param name="matchName">报价经纪人账号,交易员名称</param>
        /// <returns></returns>
        public DataTable SearchBroker3(string matchName, int resultNum)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                //去除特殊字符
                matchName = matchName.Replace("'", "");　　//SQL注入问题
                IEnumerable<DataRow> result2;
                try
                {
                    result2 = result.Select($"Term_ids like '%2,%' and (Account = '{matchName}' or AccountName = '{matchName}' or PinYin = '{matchName}')").Take(resultNum);
                    // Exact Account, AccountName or PinYin hits win; the substring search runs
                    // only when there are none.
                    if (result2.Count() == 0)//精确查询
                    {
                        result2 = result.Select(string.Format("Term_ids like '%2,%' and (Account like '%{0}%' or AccountName like '%{0}%' or PinYin like '%{0}%')", matchName)).Take(resultNum);//模糊
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 通过机构英文的币种名查询机构
        /// </summary>
        /// <param name="matchName"></param>
        /// <returns></returns>
        public DataTable SearchQuoteBroker(string matchName)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                matchName = matchName.Replace("'", "");　　//SQL注入问题
                IEnumerable<DataRow> result2;
                try
                {
                    // Substring match on AccountName only, at most 10 rows.
                    result2 = result.Select(string.Format("Term_ids like '%2,%' and AccountName like '%{0}%'", matchName)).Take(10);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        public DataTable SearchQuoteBrokerByAccount(string account)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                IEnumerable<DataRow> result2;
                try
                {
                    // Exact Account match, one row at most; the value is escaped here rather than
                    // having its quotes stripped, so an account containing a quote can still
                    // match.
                    result2 = result.Select(string.Format("Term_ids like '%2,%' and Account = '{0}'", EscapeFilterValue(account))).Take(1);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 报价超市清溢价，根据用户名模糊匹配查询
        /// </summary>
        /// <param name="matchName"></param>
        /// <returns></returns>
        public DataTable SearchBillBroker(string matchName, int resultNum)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                matchName = matchName.Replace("'", "");
                IEnumerable<DataRow> result2;
                try
                {
                    // Term_ids must contain Bill; DataTable string comparisons ignore case unless
                    // the table's CaseSensitive is set, so the Bill and bill filters in this class
                    // behave alike by default.
                    result2 = result.Select(string.Format("Term_ids like '%Bill%' and (Account like '%{0}%'" + "or AccountName like '%{0}%' or PinYin like '%{0}%')", matchName)).Take(resultNum);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        /// <summary>
        /// 报价超市清溢价，根据用户名完全匹配查询
        /// </summary>
        /// <param name="matchName"></param>
        /// <returns></returns>
        public DataTable SearchBillBrokerByName(string matchName)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                matchName = matchName.Replace("'", "");
                IEnumerable<DataRow> result2;
                try
                {
                    // Exact match on any of the three columns, with no row limit.
                    result2 = result.Select(string.Format("Term_ids like '%Bill%' and (Account = '{0}'" + "or AccountName = '{0}' or PinYin = '{0}')", matchName));
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;
        }

        public DataTable SearchBillInstByKey(string condition)
        {
            // Reads the institution table through the name-based key 1_CRM_Inst; a table with no
            // rows skips the select and returns an empty clone.
            DataTable result = this.GetDataTable(1, "CRM_Inst");

            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                if (result.Rows != null && result.Rows.Count > 0)
                {
                    IEnumerable<DataRow> result2;
                    try
                    {
                        // Exact idbkey among bill-tagged institutions, at most 10 rows.
                        result2 = result.Select(string.Format("taglist like '%bill%' and (idbkey = '{0}')", EscapeFilterValue(condition))).Take(10);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        return result3;
                    }
                    foreach (var item in result2)
                    {
                        result3.ImportRow(item);
                    }
                }

            }
            return result3;

        }

        /// <summary>
        /// 报价超市清溢价，根据idbkey匹配查询
        /// </summary>
        /// <param name="matchName"></param>
        /// <returns></returns>
        public DataTable SearchBillBrokerByKey(string matchName, int resultNum)
        {
            DataTable result = this.GetDataTable(EPluginShareKey.CRM_Account);
            DataTable result3 = result.Clone();//条件查询
            lock (result.Rows.SyncRoot)
            {
                matchName = matchName.Replace("'", "");　　//SQL注入问题
                IEnumerable<DataRow> result2;
                try
                {
                    // Exact Idb_key match among Bill-term accounts, capped at resultNum; quotes
                    // are stripped, not escaped.
                    result2 = result.Select(string.Format("Term_ids like '%Bill%' and (Idb_key = '{0}')", matchName)).Take(resultNum);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return result3;
                }
                foreach (var item in result2)
                {
                    result3.ImportRow(item);
                }
            }
            return result3;

        }

        /// <summary>
        /// 通过机构idbkey查询机构信息
        /// </summary>
        /// <param name="idbKey"></param>
        /// <returns></returns>
        public DataGridDataPo GetInstByIdbKey(string idbKey)
        {
            string selectstring = string.Format("IdbKey='{0}'", EscapeFilterValue(idbKey));
            // Goes through the shared Instance, which is this same object, and asks for at most
            // one row.
            DataTable dataTable = Instance.SearchInstBySql(selectstring, 1);
            // The item is created up front, so an institution that is not found gives an object
            // with unset fields rather than null.
            DataGridDataPo dataGridDataPo = new DataGridDataPo();
            foreach (DataRow dr in dataTable.Rows)
            {
                dataGridDataPo.InstName = dr["shortnamecn"]?.ToString() ?? "";
                dataGridDataPo.InstIdbKey = dr["idbkey"]?.ToString() ?? "";
                dataGridDataPo.instcode = dr["instcode"]?.ToString() ?? "";
                dataGridDataPo.PinYin = dr["pinyin"]?.ToString() ?? "";
                dataGridDataPo.PinYinFull = dr["pinyinfull"]?.ToString() ?? "";
                // Only the first row is copied; the break ends the loop after it.
                break;
            }
            return dataGridDataPo;
        }
    }
}
