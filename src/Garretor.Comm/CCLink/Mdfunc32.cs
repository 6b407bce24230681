using System.Runtime.InteropServices;

namespace Garretor.Comms.CCLink
{
    /// <summary>
    /// CCLinkボードのドライバ(MDFUNC32)の呼び出し
    /// </summary>
    public static class Mdfunc32
    {
        /// <summary>
        /// 回線オープン
        /// </summary>
        /// <param name="chan">回線</param>
        /// <param name="mode">動作モード</param>
        /// <param name="path">回線のパス</param>
        /// <returns>0:正常</returns>
        [DllImport("MDFUNC32", EntryPoint = "mdOpen")]
        public static extern short MdOpen(short chan, short mode, ref int path);

        /// <summary>
        /// 回線クローズ
        /// </summary>
        /// <param name="path">回線のパス</param>
        /// <returns>0:正常</returns>
        [DllImport("MDFUNC32", EntryPoint = "mdClose")]
        public static extern short MdClose(int path);

        /// <summary>
        /// デバイス一括書込み
        /// </summary>
        /// <param name="path">回線のパス</param>
        /// <param name="netNo">ネットワークNo</param>
        /// <param name="stNo">ステーションNo</param>
        /// <param name="devType">デバイスタイプ</param>
        /// <param name="devNo">先頭デバイスNo</param>
        /// <param name="size">バイト数</param>
        /// <param name="data">書込みデータの先頭</param>
        /// <returns>0:正常</returns>
        [DllImport("MDFUNC32", EntryPoint = "mdSendEx")]
        public static extern int MdSendEx(int path, int netNo, int stNo, int devType, int devNo, ref int size, ref short data);

        /// <summary>
        /// デバイス一括読出し
        /// </summary>
        /// <param name="path">回線のパス</param>
        /// <param name="netNo">ネットワークNo</param>
        /// <param name="stNo">ステーションNo</param>
        /// <param name="devType">デバイスタイプ</param>
        /// <param name="devNo">先頭デバイスNo</param>
        /// <param name="size">バイト数</param>
        /// <param name="data">読出しデータの格納先の先頭</param>
        /// <returns>0:正常</returns>
        [DllImport("MDFUNC32", EntryPoint = "mdReceiveEx")]
        public static extern int MdReceiveEx(int path, int netNo, int stNo, int devType, int devNo, ref int size, ref short data);

        /// <summary>
        /// ビットデバイスセット
        /// </summary>
        /// <param name="path">回線のパス</param>
        /// <param name="netNo">ネットワークNo</param>
        /// <param name="stNo">ステーションNo</param>
        /// <param name="devType">デバイスタイプ</param>
        /// <param name="devNo">デバイスNo</param>
        /// <returns>0:正常</returns>
        [DllImport("MDFUNC32", EntryPoint = "mdDevSetEx")]
        public static extern int MdDevSetEx(int path, int netNo, int stNo, int devType, int devNo);

        /// <summary>
        /// ビットデバイスリセット
        /// </summary>
        /// <param name="path">回線のパス</param>
        /// <param name="netNo">ネットワークNo</param>
        /// <param name="stNo">ステーションNo</param>
        /// <param name="devType">デバイスタイプ</param>
        /// <param name="devNo">デバイスNo</param>
        /// <returns>0:正常</returns>
        [DllImport("MDFUNC32", EntryPoint = "mdDevRstEx")]
        public static extern int MdDevRstEx(int path, int netNo, int stNo, int devType, int devNo);

        /// <summary>
        /// ボードのLED読出し
        /// </summary>
        /// <param name="path">回線のパス</param>
        /// <param name="data">LED情報の格納先</param>
        /// <returns>0:正常</returns>
        [DllImport("MDFUNC32", EntryPoint = "mdBdLedRead")]
        public static extern short MdBdLedRead(int path, ref short data);
    }
}
