/*
 * Goods types; 利率 takes 2 implicitly after 信用, before ABS 11.
 */
namespace RALMETEC.Common
{
    public enum EGoodsType
    {
        未知 = 0,
        信用 = 1,
        利率,
        ABS = 11,
        NCD = 12
    }
}
