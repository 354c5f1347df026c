using RALMETEC.Common.CRM;
using RALMETEC.Common.Model.Base;
using RALMETEC.Common.Model.CRM;
using RALMETEC.Frame.Plugin.WindowsPlugin;
using System.Collections.Generic;
using System.Data;

namespace RALMETEC.Common.CRM
{
    /// <summary>
    /// 线程共享的变量KEY
    /// </summary>
    public enum EPluginShareKey
    {
        /// <summary>
        /// Account and institution keys start at 10 and bond lookups at 20, so the two groups
        /// cannot overlap.
        /// </summary>
        CRM_Account = 10,
        CRM_Inst = 11,
        /// <summary>
        /// 根据ID获取债券，主要用于询价单中
        /// </summary>
        Bond = 20,
        /// <summary>
        /// 根据code获取债券，主要用于tradeComponent加载债券
        /// </summary>
        BondByCode = 21,
        /// <summary>
        /// 投资通主观评估
        /// </summary>
        FundObjectives = 22
    }
    /// <summary>
    /// CRM的数据处理模块，插件接口
    /// </summary>
    public interface ICRMDataHandler
    {
        /// <summary>
        /// The host form handed to this handler; callers set it before any lookup that needs it.
        /// </summary>
        IForm Application { get; set; }

        /// <summary>
        /// 债券日化数据
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        List<BondsInfoPo> GetBondsInfoPo(string condition, int resultNum);
        /// <summary>
        ///根据债券简称或者债券代码查询
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        List<BondsInfoPo> GetBondsInfoPoNew(string condition, int resultNum);

        /// <summary>
        /// Returns a single bond matched by condition, whereas the list methods cap their results
        /// at resultNum.
        /// </summary>
        BondsInfoPo GetBondsInfoPoOne(string condition);
        /// <summary>
        /// 根据债券代码获取债券对象
        /// </summary>
        /// <param name="goodsCode"></param>
        /// <returns></returns>
        BondsInfoPo GetBondsInfoByCode(string goodsCode);
        /// <summary>
        /// 询价通检索债券
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="resultNum"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        List<BondsInfoPo> GetBondsInfoPoByCon(string condition, int resultNum, out int flag);
        /// <summary>
        /// 根据联系人姓名查询联系人
        /// </summary>
        /// <param name="contactName"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        List<DataGridDataPo> GetContactByContactName(string contactName, int resultNum);

        /// <summary>
        /// 根据机构名称查询联系人
        /// </summary>
        List<DataGridDataPo> GetContactByInstName(string instName, int resultNum);

        /// <summary>
        /// 根据机构ID和联系人姓名查询
        /// </summary>
        DataTable GetContactByInstIdAndContactName(string instId, string contactName);

        /// <summary>
        /// A HashSet is returned, so duplicate institution-trader entries for one broker appear
        /// only once.
        /// </summary>
        HashSet<InstTraderInfo> GetInstIdsByBrokerId(string brokerId);

        /// <summary>
        /// Takes a SQL string rather than a search term, so the caller builds the query text.
        /// </summary>
        DataTable SearchContactBySql(string sql, int resultNum);

        /// <summary>
        /// Contancs的sql模糊搜索
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        DataTable SearchContact(string condition, int num);

        /// <summary>
        /// Searches contacts by institution ID, while SearchContact searches by a general
        /// condition.
        /// </summary>
        DataTable SearchContactByinstid(string condition, int resultNum);

        /// <summary>
        /// Takes a condition and a cap on the number of rows returned.
        /// </summary>
        DataTable SearchContactByIn(string condition, int resultNum);
        /// <summary>
        /// 询价通中搜索联系人
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        DataTable SearchQuoteContact(string condition);

        /// <summary>
        /// 询价通中搜索联系人
        /// </summary>
        DataTable SearchQuoteContactByinstid(string condition);

        /// <summary>
        /// sql方式查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        DataTable SearchInstBySql(string sql, int resultNum);

        /// <summary>
        /// Details的sql模糊搜索，根据which返回需要内容，取消的时候用
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        DataTable SearchInst(string condition);

        /// <summary>
        /// SearchInst，特殊搜索,根据人名搜索,取消的时候用
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        DataTable SearchInst2(string condition, int resultNum);

        /// <summary>
        /// There are two overloads; only the second takes a result cap.
        /// </summary>
        DataTable SearchInst3(string condition);
        DataTable SearchInst3(string condition, int resultNum);

        /// <summary>
        /// , 主awcross界面我的客户，加入了孵化才的客户管理
        /// </summary>
        DataTable SearchInst4(string condition, int resultNum);
        /// <summary>
        /// Returns a single row for one institution ID rather than a table.
        /// </summary>
        DataRow SearchInstByInstId(string instid);
        /// <summary>
        /// 客户模糊搜索通过instId
        /// </summary>
        DataRow SearchInstByInstIdAndInstName(string instid, string instname);

        /// <summary>
        /// Details通过id前缀查询机构,用于询价通搜索
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        DataTable SearchQuoteInst(string condition);

        /// <summary>
        /// 争对询价：根据工具ID查询
        /// </summary>
        DataTable SearchQuoteByIdbkey(string condition);

        /// <summary>
        /// Details通过name/id前缀查询机构,用于询价单搜索
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        DataTable SearchBillInst(string condition);

        /// <summary>
        /// 争对询价：根据工具ID查询,用于询价单搜索
        /// </summary>
        DataTable SearchBillInstByKey(string condition);
        /// <summary>
        /// Returns one institution for a given key, as a grid row object rather than a DataTable.
        /// </summary>
        DataGridDataPo GetInstByIdbKey(string idbKey);

        /// <summary>
        /// broker的sql模糊搜索
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        DataTable SearchBrokerBySql(string sql, int resultNum);
        /// <summary>
        /// broker的sql模糊搜索
        /// </summary>
        /// <param name="matchName">匹配查询的名称</param>
        /// <param name="filterName">过滤的名称，队列display name</param>
        /// <returns></returns>
        DataTable SearchBroker(string matchName, string filterName);
        /// <summary>
        /// broker的sql模糊搜索
        /// </summary>
        /// <param name="matchName"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        DataTable SearchBroker2(string matchName, int resultNum);
        /// <summary>
        /// Account的sql模糊搜索
        /// </summary>
        /// <param name="matchName"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        DataTable SearchBroker3(string matchName, int resultNum);
        /// <summary>
        /// broker查询(询价通使用)
        /// </summary>
        /// <param name="matchName"></param>
        /// <returns></returns>
        DataTable SearchQuoteBroker(string matchName);

        /// <summary>
        /// Looks brokers up by account rather than by name.
        /// </summary>
        DataTable SearchQuoteBrokerByAccount(string account);

        /// <summary>
        /// broker搜索询价单
        /// </summary>
        /// <param name="matchName"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        DataTable SearchBillBroker(string matchName, int resultNum);
        /// <summary>
        /// 争对询价单查询
        /// </summary>
        DataTable SearchBillBrokerByKey(string matchName, int resultNum);

        /// <summary>
        /// Name-only variant with no result cap, unlike SearchBillBroker.
        /// </summary>
        DataTable SearchBillBrokerByName(string matchName);
    }

}
