namespace Garretor.Comms.CCLink
{
    /// <summary>
    /// CCLinkコンフィグ
    /// </summary>
    public class CCLinkConfig
    {
        /// <summary>
        /// 回線設定
        /// </summary>
        public short Path { get; set; } = 151;
        /// <summary>
        /// ネットワークNo
        /// </summary>
        public short NetNo { get; set; } = 0;
        /// <summary>
        /// 自局ステーションNo
        /// </summary>
        public short StNo { get; set; } = 255;
        /// <summary>
        /// 動作モード
        /// </summary>
        public short Mode { get; set; } = -1;
    }
}
