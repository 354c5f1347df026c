/*
 * Market open or closed status, stored as the character codes 'O' and 'C'.
 */
namespace RALMETEC.Common
{
    public enum ESystemStatus
    {
        开市 = 'O',//79
        闭市 = 'C'//67
    }
}
