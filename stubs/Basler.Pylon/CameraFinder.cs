// Stand-in for the camera maker's .NET SDK (Basler.Pylon), not the maker's code: an emulated camera
// with only the members the driver calls. The attached cameras come from PYLON_STUB_DEVICES, entries
// "vendor,serial,usbPortVersionBcd" separated by ';', read at each Enumerate. A network camera has no
// USB port version: its entry stops after the serial, and its info lacks that key.
using System;
using System.Collections.Generic;

namespace Basler.Pylon
{
    #region 设备枚举

    /// <summary>
    /// 设备信息，按键取值
    /// </summary>
    public interface ICameraInfo
    {
        string this[string key] { get; }

        bool ContainsKey(string key);
    }

    /// <summary>
    /// 设备信息的键
    /// </summary>
    public static class CameraInfoKey
    {
        public const string VendorName = "VendorName";
        public const string SerialNumber = "SerialNumber";
        public const string UsbPortVersionBcd = "UsbPortVersionBcd";
    }

    /// <summary>
    /// 列出 PYLON_STUB_DEVICES 中的设备
    /// </summary>
    public static class CameraFinder
    {
        public static List<ICameraInfo> Enumerate()
        {
            var devices = new List<ICameraInfo>();
            var entries = (Environment.GetEnvironmentVariable("PYLON_STUB_DEVICES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var entry in entries)
            {
                var fields = entry.Split(',');
                var device = new CameraInfo
                {
                    [CameraInfoKey.VendorName] = fields[0].Trim(),
                    [CameraInfoKey.SerialNumber] = fields[1].Trim(),
                };
                if (fields.Length > 2)
                {
                    device[CameraInfoKey.UsbPortVersionBcd] = fields[2].Trim();
                }
                devices.Add(device);
            }
            return devices;
        }
    }

    internal class CameraInfo : Dictionary<string, string>, ICameraInfo
    {
    }

    #endregion
}
