using System;

namespace Garretor.Comms
{
    /// <summary>
    /// 参数检查
    /// </summary>
    public static class Check
    {
        /// <summary>
        /// 参数为null时抛出ArgumentNullException
        /// </summary>
        /// <param name="value">参数值</param>
        /// <param name="name">参数名</param>
        public static void NotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
