/*
 * Pairs an institution ID with a trader ID and gives the pair value equality, so a HashSet or
 * dictionary keeps each pair only once.
 */
namespace RALMETEC.Common.Model.CRM
{
    /// <summary>
    /// 机构与交易员；机构ID和交易员ID都相同的两项视为同一项
    /// </summary>
    public class InstTraderInfo
    {
        /// <summary>
        /// 机构ID
        /// </summary>
        public string InstId { get; set; }

        /// <summary>
        /// 交易员ID
        /// </summary>
        public string TraderId { get; set; }

        public override bool Equals(object obj)
        {
            InstTraderInfo other = obj as InstTraderInfo;
            // The as cast yields null for other types, so Equals is false for them. Two null IDs
            // compare equal.
            return other != null && this.InstId == other.InstId && this.TraderId == other.TraderId;
        }

        public override int GetHashCode()
        {
            // Hashing the tuple keeps hashes consistent with Equals and accepts null IDs.
            return (this.InstId, this.TraderId).GetHashCode();
        }
    }
}
