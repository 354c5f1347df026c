/*
 * Bridge types valued by character codes; BO is their sum, 66 + 79 = 145.
 */
using System.ComponentModel;

namespace RALMETEC.Common
{
    public enum EBridgeType
    {
        [Description("B")]
        B = 'B',
        [Description("O")]
        O = 'O',
        [Description("B,O")]
        BO = 'B' + 'O'
    }
}
