/*
 * Price display modes starting at 1, so 显示2列 is 2 and 显示4列 3.
 */
namespace RALMETEC.Common
{
    public enum EPriceShow
    {
        不显示 = 1,
        显示2列,
        显示4列

    }
}
