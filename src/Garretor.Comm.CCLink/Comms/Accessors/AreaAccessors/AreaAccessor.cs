/*
 * Base class for CC-Link area accessors. It turns the integer return code of each device call into
 * an ExecuteResult and tracks link health across calls. Subclasses make the call and pass its code
 * to HandleWriteResult or HandleReadResult. A nonzero code logs a warning and raises Error, while
 * a zero code records the access and raises Resume once if the previous call had failed. The
 * _hadError flag is shared by reads and writes, so a failed write followed by a successful read
 * also raises Resume.
 */
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using System;
using Microsoft.Extensions.Logging;

namespace Garretor.Comms.Accessors
{
    internal abstract class AreaAccessor<TEle>:AreaAccessorBase<int,TEle>,IAreaAccessor<int,TEle>
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        public override event EventHandler<Exception> Error;
        public override event EventHandler Resume;
        /// <summary>
        /// Set by any failed call and cleared by any successful one; with the sequence fail, fail,
        /// succeed, Error fires twice and Resume once.
        /// </summary>
        private bool _hadError;
        protected CCLinkConfig Config { get; }
        public AreaAccessor(CCLinkConfig config, IRecorder recorder,ILogger<AreaAccessor<TEle>> logger) : base(recorder)
        {
            Check.NotNull(config, nameof(config));
            Check.NotNull(logger, nameof(logger));
            Config = config;
            _logger = logger;
        }
        protected ExecuteResult HandleWriteResult<TInput>(int ret,int address,TInput input)
        {
            if (ret != 0)
            {
                //使用ILogger输出日志
                _logger.LogWarning($"CCLink访问失败,失败代码:{ret}");
                _hadError = true;
                Error?.Invoke(this, new Exception($"CCLink访问失败,失败代码:{ret}"));
            }
            else
            {
                RecordAsync(new AccessorRecord<int,TInput>(address, AccessorType.Write, input));
                
                if (_hadError)
                {
                    Resume?.Invoke(this, EventArgs.Empty);
                }
                _hadError = false;
                
            }
            return new ExecuteResult(ret == 0);
        }
        /// <summary>
        /// Returns result unchanged even on failure, so callers get whatever placeholder they
        /// passed in, such as false or null.
        /// </summary>
        protected ExecuteResult<TResult> HandleReadResult<TResult>(int ret,int address,TResult result)
        {
            if (ret != 0)
            {
                //使用ILogger输出日志
                System.Diagnostics.Debug.WriteLine($"CCLink访问失败,失败代码:{ret}");
                _logger.LogWarning($"CCLink访问失败,失败代码:{ret}");
                _hadError = true;
                Error?.Invoke(this, new Exception($"CCLink访问失败,失败代码:{ret}"));
            }
            else
            {
                RecordAsync(new AccessorRecord<int,TResult>(address, AccessorType.Read, result));
                
                if (_hadError)
                {
                    Resume?.Invoke(this, EventArgs.Empty);
                }
                _hadError = false;
                
            }
            return new ExecuteResult<TResult>(ret == 0,result);
        }

    }
}
