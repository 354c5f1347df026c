/*
 * Loads a DataSet from the XML file named by the first argument and publishes it. It then runs
 * four CRM searches for the second argument and prints up to ten hits of each kind: bonds,
 * contacts, institutions and broker accounts. Publish places the data on a HostForm, rebuilds
 * ConstIndex from the same bond list and sets CacheDigitLength. Only after that does it assign the
 * form to CRMDataHandler.Instance, so it must finish before any search runs. The tests build their
 * data through Publish as well.
 */
using RALMETEC.Common.CRM;
using RALMETEC.Common.Model.Base;
using RALMETEC.Common.Utils;
using RALMETEC.Frame.Plugin.WindowsPlugin;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace HostExample
{
    /// <summary>
    /// 宿主的部分：读取数据、共享给插件、设置CRMDataHandler，然后检索
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            DataSet data = new DataSet();
            // Both arguments are required; a missing one throws IndexOutOfRangeException.
            data.ReadXml(args[0]);
            Publish(data);
            string word = args[1];
            ICRMDataHandler handler = CRMDataHandler.Instance;

            foreach (BondsInfoPo bond in handler.GetBondsInfoPoNew(word, 10))
                Console.WriteLine($"bond: {bond.BondID} {bond.ShortName} {bond.ListedMarket}");
            foreach (var contact in handler.GetContactByContactName(word, 10))
                Console.WriteLine($"contact: {contact.InstTraderName} {contact.IdbKey}");
            foreach (DataRow inst in handler.SearchInst4(word, 10).Rows)
                Console.WriteLine($"inst: {inst["idbkey"]} {inst["shortnamecn"]}");
            foreach (DataRow broker in handler.SearchBroker2(word, 10).Rows)
                Console.WriteLine($"broker: {broker["Account"]} {broker["AccountName"]}");
        }

        /// <summary>
        /// Shares the CRM tables and the bonds of data on a new form under the keys that
        /// CRMDataHandler reads, builds ConstIndex and hands the form to CRMDataHandler.Instance.
        /// </summary>
        public static void Publish(DataSet data)
        {
            HostForm form = new HostForm();
            // The DataTableCollection indexer returns null for a table the XML lacks, so that key
            // is then published with a null value.
            foreach (string table in new[] { "CRM_Contact", "CRM_Inst", "CRM_Account" })
                form.Publish("1_" + table, data.Tables[table]);

            // Each column is read with ToString, so DBNull becomes an empty string, and a missing
            // column throws.
            List<BondsInfoPo> bonds = data.Tables["Bond"].Rows.Cast<DataRow>().Select(row => new BondsInfoPo
            {
                BondID = row["BondID"].ToString(),
                ShortName = row["ShortName"].ToString(),
                pinYin = row["pinYin"].ToString(),
                pinYinFull = row["pinYinFull"].ToString(),
                ListedMarket = row["ListedMarket"].ToString()
            }).ToList();
            // ToDictionary throws on a repeated BondID. IDs that differ only by market suffix,
            // such as 112233.IB and 112233.SH, are separate keys.
            Dictionary<string, BondsInfoPo> bondById = bonds.ToDictionary(bond => bond.BondID);
            form.Publish("2_Bond", bondById);
            // The concurrent dictionary is a copy, so entries added to it later reach neither
            // 2_Bond nor ConstIndex.
            form.Publish("2_BondByCode", new ConcurrentDictionary<string, BondsInfoPo>(bondById));
            ConstIndex.BuildBondIndex(bonds);
            LocalEnv.ConfInfo.CacheDigitLength = 3;

            // The form is assigned last, so the handler sees it only once every object and index
            // is in place.
            CRMDataHandler.Instance.Application = form;
        }
    }
}
