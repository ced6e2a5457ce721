/*
 * Lists cameras, returns 1 when none are listed, and opens the first with a 32-band window from
 * band 40 and fixed wavelengths taken from the arguments. Handlers are attached before OpenCamera,
 * then the band, sample and zone settings are printed. Exposure, 12-bit format and software
 * trigger mode are set, three triggers are sent between StartGrab and StopGrab, and the camera is
 * closed with result 0.
 */
using System;
using System.Linq;
using Cameras.Basler;

namespace Cameras.Example
{
    /// <summary>
    /// 示例：做宿主程序的部分，列出相机，按波段窗口打开，设置参数，采集几帧后关闭。参数为固定波段的波长
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            #region 列出相机

            var cameras = new BaslerEnumerate().GetCameras();
            foreach (var info in cameras)
            {
                Console.WriteLine($"camera {info.SensorSN}, {info.ConnectionMethod}");
            }
            if (cameras.Count == 0)
            {
                Console.WriteLine("no camera listed");
                return 1;
            }

            #endregion

            #region 打开相机

            // Row r of the table has wavelength 400 + 2r, so rows 0 to 255 span 400 to 910; with
            // no arguments FixedWaves is null, FixedCount is 0 and Camera.GetWavelength skips the
            // nearest-band search.
            var inf = new FigSpecInf
            {
                Binning = EnumBinning.一像素,
                BandStart = 40,
                BandNumber = 32,
                Wavelengths = Enumerable.Range(0, 256).Select(row => 400 + 2.0 * row).ToArray(),
                FixedWaves = args.Length > 0 ? args.Select(double.Parse).ToArray() : null,
            };
            var camera = new BaslerCamera(cameras[0], inf);
            camera.GrabedData += data =>
            {
                int size = data.PixelFormat == EnumPixelFormat.Format_8 ? 1 : 2;
                // Takes the first pixel of each band row, little-endian for two-byte formats: with
                // Samples 528 and size 2, band 3 starts at byte 3168, and its value is byte 3168
                // plus byte 3169 shifted left by 8.
                var firsts = Enumerable.Range(0, (int)data.Bands).Select(band => data.Values[band * data.Samples * size] | (size == 1 ? 0 : data.Values[band * data.Samples * size + 1] << 8));
                Console.WriteLine($"frame {data.Samples} x {data.Bands}, {data.PixelFormat}: {string.Join(" ", firsts)}");
            };
            camera.ParamChanged += types => Console.WriteLine($"changed: {string.Join(", ", types)}");
            camera.ConnectionLost += () => Console.WriteLine("connection lost");
            camera.OpenCamera();

            var bands = camera.GetBands();
            var samples = camera.GetSamples();
            Console.WriteLine($"bands {bands.Value} (max {bands.Max}), samples {samples.Value}");
            foreach (var zone in camera.GetBandROI().BandZones)
            {
                Console.WriteLine($"zone {zone.Index}: {(zone.IsOpen ? "on" : "off")}, offset {zone.Offset.Value}, size {zone.Size.Value}");
            }

            #endregion

            #region 设置参数并采集

            camera.SetExposureTime(5000);
            camera.SetPixelFormat(EnumPixelFormat.Format_12);
            camera.SetTriggerMode(EnumTriggerMode.Software);
            camera.StartGrab();
            for (int i = 0; i < 3; i++)
            {
                camera.SoftwareTrigger();
            }
            camera.StopGrab();
            camera.CloseCamera();
            return 0;

            #endregion
        }
    }
}
