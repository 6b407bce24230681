/*
 * Opens a CC-Link channel when constructed, builds a SignalAccessor for bits and a DataAccessor
 * for words over the same config and recorder, and re-raises their Error and Resume events while
 * keeping OpendSucceed in step. MdOpen and MdClose run under the static Mdfunc32Lock, which both
 * sub-accessors also take around their native calls. A static count of constructed instances
 * decides when the channel closes: each Dispose or finalizer run lowers it, and the run that
 * brings it to zero calls MdClose.
 */
using Garretor.Logging;
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// CCLink访问器
    /// </summary>
    public class Accessor : IAccessor<CCLinkAddress, short, CCLink.CCLinkConfig>
    {
        /// <summary>
        /// Handle filled in by MdOpen and later passed to MdBdLedRead and MdClose.
        /// </summary>
        private int _path;
        /// <summary>
        /// 实例锁
        /// </summary>
        private static object _instanceLock = new object();
        /// <summary>
        /// 已配置实例计数
        /// </summary>
        private static int _instanceCount = 0;
        /// <summary>
        /// Static, so it is shared with every SignalAccessor and DataAccessor, which lock it around
        /// their native calls; Dispose takes it before _instanceLock.
        /// </summary>
        protected internal static readonly object Mdfunc32Lock = new object();

        /// <summary>
        /// 日志记录器
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        /// <summary>
        /// 打开成功
        /// </summary>
        public bool OpendSucceed { get; private set; }

        public ISignalAccessor<CCLinkAddress> SignalAccessor { get; }

        public IDataAccessor<CCLinkAddress, short> DataAccessor { get; }

        public CCLink.CCLinkConfig Config { get; }

        public event EventHandler<Exception> Error;
        public event EventHandler Resume;

        /// <summary>
        /// 上次访问是否发生错误
        /// </summary>
        private bool _hadError;

        public Accessor(CCLink.CCLinkConfig config, Encoding encoding, IRecorder recorder, ILogger<Accessor> logger)
        {
            Check.NotNull(config, nameof(config));
            Check.NotNull(logger, nameof(logger));

            _logger = logger;
            Config = config;

            var signalAccessor = new SignalAccessor(Config, recorder, LoggerFactory.Instance.CreateLogger<SignalAccessor>());
            var dataAccessor = new DataAccessor(Config, recorder, LoggerFactory.Instance.CreateLogger<DataAccessor>(), encoding);
            SignalAccessor = signalAccessor;
            DataAccessor = dataAccessor;

            signalAccessor.Error += AccessorError;
            dataAccessor.Error += AccessorError;
            signalAccessor.Resume += AccessorResume;
            dataAccessor.Resume += AccessorResume;

            var ret = 0;
            lock (Mdfunc32Lock)
            {
                ret = CCLink.Mdfunc32.MdOpen(Config.Path, Config.Mode, ref _path);
            }
            // Return codes 0 and 66 both count as opened; any other code leaves OpendSucceed false
            // and is logged, and the constructor still completes.
            if (ret == 0 || ret == 66)
            {
                OpendSucceed = true;
            }
            else
            {
                OpendSucceed = false;
                _logger.LogError($"CCLink打开失败,失败代码:{ret}");
            }
            // The instance is counted whether or not the open succeeded, so each constructed
            // Accessor must be disposed or finalized for the count to reach zero.
            lock (_instanceLock)
            {
                _instanceCount++;
            }
        }

        /// <summary>
        /// 访问器发生错误
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccessorError(object sender, Exception e)
        {
            // A failure in either sub-accessor marks the whole accessor as not open until a later
            // success.
            _hadError = true;
            OpendSucceed = false;
            this.Error?.Invoke(this, e);
        }

        /// <summary>
        /// 访问器从错误中恢复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccessorResume(object sender, EventArgs e)
        {
            // The flag is shared by both sub-accessors, so a success on one after a failure on the
            // other also restores OpendSucceed; Resume is raised only on that first success, not
            // on every later one.
            if (_hadError)
            {
                OpendSucceed = true;
                this.Resume?.Invoke(this, EventArgs.Empty);
            }
            _hadError = false;
        }
        /// <summary>
        /// 获取板卡LED显示器示值
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public ExecuteResult<short[]> MdBdLedRead(int count = 1)
        {
            var result = new short[count];
            // The native call fills memory from result[0] onward, so count must be at least 1;
            // count 0 makes this index throw.
            var ret = CCLink.Mdfunc32.MdBdLedRead(_path, ref result[0]);
            return ExecuteResultHelper.HandleResult(ret, _logger, result);
        }
        public async Task<ExecuteResult<short[]>> MdBdLedReadAsync(int count = 1) => await Task.Run(() => MdBdLedRead(count)).ConfigureAwait(false);

        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue keeps a second call, from Dispose or the finalizer, from lowering the
            // shared count twice.
            if (!disposedValue)
            {
                if (disposing)
                {
                    OpendSucceed = false;
                }

                lock (Mdfunc32Lock)
                {
                    lock (_instanceLock)
                    {
                        _instanceCount--;
                        // Only the instance whose disposal brings the count to zero closes the
                        // channel, and it closes its own _path.
                        if (_instanceCount == 0)
                        {
                            Debug.WriteLine($"关闭通道:{_path}");
                            CCLink.Mdfunc32.MdClose(_path);
                        }
                    }
                }

                disposedValue = true;
            }
        }

        ~Accessor()
        {
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(false);
        }

        // 添加此代码以正确实现可处置模式。
        public void Dispose()
        {
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            // After an explicit Dispose the finalizer is suppressed, so Dispose(false) does not
            // run again.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
