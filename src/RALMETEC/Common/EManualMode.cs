/*
 * Manual modes numbered 0 to 3, each described by a two-letter code.
 */
using System.ComponentModel;

namespace RALMETEC.Common
{
    public enum EManualMode
    {
        [Description("MR")]
        手动 = 0,
        [Description("TP")]
        自动TP = 1,
        [Description("PA")]
        自动PA = 2,
        [Description("MA")]
        线下 = 3
    }
}
