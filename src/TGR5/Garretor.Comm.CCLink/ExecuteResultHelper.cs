/*
 * Maps a native CC-Link return code to an ExecuteResult, 0 to Success and anything else to
 * LowerAccessorException with a logged warning; unlike ClassificationAccessor it raises no events
 * and writes no records, and the generic overload passes the result through unchanged.
 */
using Microsoft.Extensions.Logging;

namespace Garretor.Comms.Accessors
{
    internal static class ExecuteResultHelper
    {
        internal static ExecuteResult HandleResult(int ret, ILogger logger)
        {
            if (ret != 0)
            {
                logger.LogWarning($"CCLink访问失败,失败代码:{ret}");
            }
            return new ExecuteResult(ret == 0 ? ExecuteCode.Success : ExecuteCode.LowerAccessorException);
        }
        internal static ExecuteResult<TResult> HandleResult<TResult>(int ret, ILogger logger, TResult result = default)
        {
            if (ret != 0)
            {
                logger.LogWarning($"CCLink访问失败,失败代码:{ret}");
            }
            return new ExecuteResult<TResult>(ret == 0 ? ExecuteCode.Success : ExecuteCode.LowerAccessorException, result);
        }
    }
}
