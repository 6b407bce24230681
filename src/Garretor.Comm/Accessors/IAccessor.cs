using System;

namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// 访问器
    /// </summary>
    /// <typeparam name="TAddress">地址类型</typeparam>
    /// <typeparam name="TValue">数据类型</typeparam>
    /// <typeparam name="TConfig">配置类型</typeparam>
    public interface IAccessor<TAddress, TValue, TConfig> : IDisposable
    {
        /// <summary>
        /// 信号访问器
        /// </summary>
        ISignalAccessor<TAddress> SignalAccessor { get; }
        /// <summary>
        /// 数据访问器
        /// </summary>
        IDataAccessor<TAddress, TValue> DataAccessor { get; }
        /// <summary>
        /// 配置
        /// </summary>
        TConfig Config { get; }
        /// <summary>
        /// 打开成功
        /// </summary>
        bool OpendSucceed { get; }

        event EventHandler<Exception> Error;
        event EventHandler Resume;
    }
}
