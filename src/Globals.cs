using System.Windows.Forms;
using jalvivik.client.Model;
using jalvivik.client.Utils;
using jalvivik.shared.utils;
using jalvivik.shared.ws;

namespace jalvivik.client
{
    /// <summary>
    /// 平凡型委托
    /// </summary>
    /// <param name="state"></param>
    public delegate void InvokerDelegate(object state);

    /// <summary>
    /// 泛型委托
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="state"></param>
    public delegate void InvokerDelegate<T>(T state);

    /// <summary>
    /// 旋转方向
    /// </summary>
    public enum RotateDirection
    {
        /// <summary>
        /// The values are explicit, so a stored number keeps its meaning even if the members are
        /// reordered.
        /// </summary>
        Left = 0,

        Right = 1,
    }
}
