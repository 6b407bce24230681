/*
 * Converts between strings and arrays of 16-bit words in a given encoding, placing two bytes in
 * each word with the earlier byte in the low half. GetShorts makes the byte count even by adding a
 * padding character, and GetString can strip that character from the end again.
 */
using System.Text;

namespace Garretor.Comms
{
    /// <summary>
    /// 字符串与字数组的转换，每个字存放两个字节，前一个字符在低字节
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 将字数组转换为字符串
        /// </summary>
        /// <param name="data">字数组</param>
        /// <param name="encoding">编码</param>
        /// <param name="isTrimEnd">是否去除末尾的trimChar</param>
        /// <param name="trimChar">去除的字符</param>
        /// <returns></returns>
        public static string GetString(this short[] data, Encoding encoding, bool isTrimEnd, char trimChar)
        {
            // Each word splits into its low byte and then its high byte: 0x4241 becomes 0x41,
            // 0x42, which ASCII reads as "AB".
            var bytes = new byte[data.Length * 2];
            for (var i = 0; i < data.Length; i++)
            {
                bytes[i * 2] = (byte)data[i];
                // The shift keeps the sign bit, but the byte cast drops it, so negative words
                // still give their exact high byte.
                bytes[i * 2 + 1] = (byte)(data[i] >> 8);
            }
            var str = encoding.GetString(bytes);
            // TrimEnd removes every trailing trimChar, not only one padding character.
            return isTrimEnd ? str.TrimEnd(trimChar) : str;
        }
        /// <summary>
        /// 将字符串转换为字数组，字节数为奇数时以paddingChar补足
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="encoding">编码</param>
        /// <param name="paddingChar">补足的字符</param>
        /// <returns></returns>
        public static short[] GetShorts(this string str, Encoding encoding, char paddingChar)
        {
            var bytes = encoding.GetBytes(str);
            if (bytes.Length % 2 != 0)
            {
                // Example: "ABC" in ASCII is 3 bytes, so "ABC " is encoded instead, giving 4 bytes
                // and the words 0x4241 and 0x2043.
                bytes = encoding.GetBytes(str + paddingChar);
            }
            // An empty string gives zero bytes, which is an even count, and so an empty array.
            var result = new short[bytes.Length / 2];
            for (var i = 0; i < result.Length; i++)
            {
                // A high byte of 0x80 or more makes the short negative, and GetString's byte casts
                // recover the same two bytes.
                result[i] = (short)(bytes[i * 2] | (bytes[i * 2 + 1] << 8));
            }
            return result;
        }
    }
}
