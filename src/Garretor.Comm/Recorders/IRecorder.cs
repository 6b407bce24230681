using System.Threading.Tasks;

namespace Garretor.Recorders
{
    /// <summary>
    /// 访问记录器
    /// </summary>
    public interface IRecorder
    {
        /// <summary>
        /// 记录一次访问
        /// </summary>
        /// <param name="record">访问记录</param>
        Task RecordAsync<TAddress, TValue>(AccessorRecord<TAddress, TValue> record);
    }
}
