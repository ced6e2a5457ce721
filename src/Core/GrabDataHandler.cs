/*
 * Cuts a frame down to the chosen band rows, replacing Values and Bands in place.
 */
using System;

namespace Cameras.Tools
{
    /// <summary>
    /// 原始数据处理
    /// </summary>
    public static class GrabDataHandler
    {
        /// <summary>
        /// 只保留指定序号的波段行，按序号的顺序
        /// </summary>
        public static void SKIPBank(GrabData data, int[] indexs)
        {
            // Bytes per band row; indexs {5, 2} with 528 two-byte samples copies row 5 and then
            // row 2, 1056 bytes each.
            int row = (int)data.Samples * (data.PixelFormat == EnumPixelFormat.Format_8 ? 1 : 2);
            var values = new byte[row * indexs.Length];
            for (int i = 0; i < indexs.Length; i++)
            {
                Array.Copy(data.Values, indexs[i] * row, values, i * row, row);
            }
            data.Values = values;
            data.Bands = (uint)indexs.Length;
        }
    }
}
