/*
 * Lists attached cameras through pylon's CameraFinder, keeps those whose vendor name is Basler,
 * and wraps each in a BaslerCameraInfo that BaslerCamera later opens through its Camera property.
 */
using System;
using System.Collections.Generic;
using Basler.Pylon;

namespace Cameras.Basler
{
    /// <summary>
    /// Basler相机枚举器
    /// </summary>
    public class BaslerEnumerate : Enumerate
    {
        /// <summary>
        /// 获取相机
        /// </summary>
        /// <returns></returns>
        public override List<ICameraInfo> GetCameras()
        {
            List<ICameraInfo> st = new List<ICameraInfo>();
            try
            {
                var CameraList = CameraFinder.Enumerate();
                foreach (var item in CameraList)
                {
                    if (item[CameraInfoKey.VendorName] == "Basler")
                    {
                        // Every entry is labelled a matrix camera. The USB port version is parsed
                        // as base 16: 0x0320 gives USB3Lin, and any other value or a missing key
                        // gives USB2Win.
                        st.Add(new BaslerCameraInfo()
                        {
                            Camera = item,
                            SensorSN = item[CameraInfoKey.SerialNumber],
                            SensorType = EnumSensorType.MatrixCamera,
                            ConnectionMethod = item.ContainsKey(CameraInfoKey.UsbPortVersionBcd) && Convert.ToInt32(item[CameraInfoKey.UsbPortVersionBcd], 16) == 0x0320 ? EnumConnectionMethod.USB3Lin : EnumConnectionMethod.USB2Win
                        });
                    }

                }

            }
            catch (Exception ex)
            {
                // Enumeration errors are rethrown with the enumerator-failed message; an empty
                // list means no Basler device was found.
                throw new Exception(ResultErrorMessage.Invoke(EnumResultErrorCode.CameraEnumeratorFailed), ex);
            }
            return st;
        }
    }

    /// <summary>
    /// Holds the pylon device info together with the fields filled in by GetCameras.
    /// </summary>
    internal class BaslerCameraInfo : ICameraInfo
    {
        /// <summary>
        /// Basler相机
        /// </summary>
        public global::Basler.Pylon.ICameraInfo Camera { get; set; }

        /// <summary>
        /// 传感器类型
        /// </summary>
        public EnumSensorType SensorType { get; set; }

        /// <summary>
        /// 传感器序列号
        /// </summary>
        public string SensorSN { get; set; }

        /// <summary>
        /// 连接方式
        /// </summary>
        public EnumConnectionMethod ConnectionMethod { get; set; }
    }
}
