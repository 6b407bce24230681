using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Garretor.Logging
{
    /// <summary>
    /// 日志工厂
    /// </summary>
    public static class LoggerFactory
    {
        /// <summary>
        /// 访问器所用的日志工厂，由调用方设置，未设置时不输出日志
        /// </summary>
        public static ILoggerFactory Instance { get; set; } = NullLoggerFactory.Instance;
    }
}
