/*
 * Deletion flag stored as character codes: 有效 '0' is 48, 删除 '1' is 49.
 */
namespace RALMETEC.Common
{
    public enum EDelFlag : int
    {
        /// <summary>
        /// 0
        /// </summary>
        有效 = '0',
        /// <summary>
        /// 1
        /// </summary>
        删除 = '1'

    }
}
