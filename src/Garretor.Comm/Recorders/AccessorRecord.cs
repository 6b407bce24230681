namespace Garretor.Recorders
{
    /// <summary>
    /// 访问类型
    /// </summary>
    public enum AccessorType
    {
        /// <summary>
        /// 读
        /// </summary>
        Read,
        /// <summary>
        /// 写
        /// </summary>
        Write
    }
    /// <summary>
    /// 访问记录
    /// </summary>
    /// <typeparam name="TAddress">地址类型</typeparam>
    /// <typeparam name="TValue">值类型</typeparam>
    public class AccessorRecord<TAddress, TValue>
    {
        public AccessorRecord(TAddress address, AccessorType accessorType, TValue value)
        {
            Address = address;
            AccessorType = accessorType;
            Value = value;
        }

        /// <summary>
        /// 地址
        /// </summary>
        public TAddress Address { get; }
        /// <summary>
        /// 访问类型
        /// </summary>
        public AccessorType AccessorType { get; }
        /// <summary>
        /// 读取或写入的值
        /// </summary>
        public TValue Value { get; }
    }
}
