// Stand-in for the host frame that loads the plug-in: the form through which it shares objects.
namespace RALMETEC.Frame.Plugin.WindowsPlugin
{
    /// <summary>
    /// 宿主窗体，插件通过它取得共享的对象
    /// </summary>
    public interface IForm
    {
        /// <summary>
        /// Returns the object shared under key, or null when none is.
        /// </summary>
        object GetObject(string key);
    }
}
