// Stand-in for the host frame that loads the plug-in: holds the objects it shares by key.
using System.Collections.Concurrent;

namespace RALMETEC.Frame.Plugin.WindowsPlugin
{
    /// <summary>
    /// 宿主窗体，按KEY保存共享给插件的对象
    /// </summary>
    public class HostForm : IForm
    {
        private readonly ConcurrentDictionary<string, object> sharedObjects = new ConcurrentDictionary<string, object>();

        public object GetObject(string key)
        {
            object value;
            return this.sharedObjects.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Shares value under key, replacing what was there.
        /// </summary>
        public void Publish(string key, object value)
        {
            this.sharedObjects[key] = value;
        }
    }
}
