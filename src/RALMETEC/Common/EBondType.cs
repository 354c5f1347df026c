/*
 * Four bond categories with implicit values, BNC 0 through ABS 3.
 */
namespace RALMETEC.Common
{
    public enum EBondType
    {
        BNC,
        NCD,
        BCO,
        ABS
    }
}
