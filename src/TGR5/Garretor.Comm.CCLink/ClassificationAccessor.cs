/*
 * Defines the CC-Link address key and the shared base of the signal and data accessors, which
 * turns each native return code into an ExecuteResult, logs failures, writes access records and
 * raises Error or Resume. Subclasses call HandleReadResult or HandleWriteResult after each native
 * call, and both funnel into HandleResult, which tracks in _hadError whether the last access
 * failed.
 */
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using System;

namespace Garretor.Comms.Accessors
{
    public class CCLinkAddress
    {
        public CCLinkAddress(AreaType area, int address)
        {
            Area = area;
            Address = address;
        }

        public AreaType Area { get; set; }
        public int Address { get; set; }
        public override string ToString()
        {
            return $"{nameof(CCLinkAddress)}:{Area}/{Address}";
        }

        /// <summary>
        /// Hash and Equals both use only Area and Address, so equal addresses land in the same hash
        /// bucket; since both are settable, an instance used as a dictionary key must not be
        /// changed.
        /// </summary>
        public override int GetHashCode()
        {
            return (Area, Address).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var src = obj as CCLinkAddress;
            return src != null && this.Area == src.Area && this.Address == src.Address;
        }
    }
    internal abstract class ClassificationAccessor<TEle> : AreaAccessorBase<CCLinkAddress, TEle>, IClassificationAccessor<CCLinkAddress, TEle>
    {
        private readonly ILogger _logger;
        public override event EventHandler<Exception> Error;
        public override event EventHandler Resume;

        /// <summary>
        /// 上次访问是否发生错误
        /// </summary>
        private bool _hadError;

        /// <summary>
        /// 配置
        /// </summary>
        protected CCLink.CCLinkConfig Config { get; }
        public ClassificationAccessor(CCLink.CCLinkConfig config, IRecorder recorder, ILogger<ClassificationAccessor<TEle>> logger)
            : base(recorder)
        {
            Check.NotNull(config, nameof(config));
            Check.NotNull(logger, nameof(logger));

            Config = config;
            _logger = logger;
        }
        protected ExecuteResult HandleWriteResult<TInput>(int ret, CCLinkAddress address, TInput input, bool ifWriteAccessRecord)
        {
            HandleResult(ret, address, input, ifWriteAccessRecord, AccessorType.Write);
            // Code 0 maps to Success and any other code to LowerAccessorException.
            return new ExecuteResult(ret == 0 ? ExecuteCode.Success : ExecuteCode.LowerAccessorException);
        }
        protected ExecuteResult<TResult> HandleReadResult<TResult>(int ret, CCLinkAddress address, TResult result, bool ifWriteAccessRecord)
        {
            HandleResult(ret, address, result, ifWriteAccessRecord, AccessorType.Read);
            // The result is returned even on failure, holding whatever value the caller passed in.
            return new ExecuteResult<TResult>(ret == 0 ? ExecuteCode.Success : ExecuteCode.LowerAccessorException, result);
        }

        private void HandleResult<TValue>(int ret, CCLinkAddress address, TValue value, bool ifWriteAccessRecord, AccessorType accessorType)
        {
            // On failure nothing is recorded and Error fires every time, carrying the code in its
            // message.
            if (ret != 0)
            {
                _logger.LogWarning($"CCLink访问失败,失败代码:{ret}");
                _hadError = true;
                this.Error?.Invoke(this, new Exception($"CCLink访问失败,失败代码:{ret}"));
            }
            else
            {
                if (ifWriteAccessRecord)
                {
                    RecordAsync(new AccessorRecord<CCLinkAddress, TValue>(address, accessorType, value));
                }
                // 从错误中恢复则触发从错误中恢复
                if (_hadError)
                {
                    // Resume fires once, on the first success after one or more failures; the flag
                    // is then cleared.
                    this.Resume?.Invoke(this, EventArgs.Empty);
                }
                _hadError = false;
            }
        }
    }
}
