// Stand-in for the camera maker's .NET SDK (Basler.Pylon), not the maker's code: an emulated camera
// on a 528 x 256 sensor. Each pixel's value is its row on the sensor (OffsetY + row), so a frame
// shows which rows it holds.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Basler.Pylon
{
    #region 相机

    /// <summary>
    /// 模拟相机，每个句柄一份节点表
    /// </summary>
    public class Camera
    {
        private readonly ICameraInfo info;

        private readonly Stopwatch clock = new Stopwatch();

        public Camera(ICameraInfo info)
        {
            this.info = info;
            StreamGrabber = new StreamGrabber(this);
        }

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        public StreamGrabber StreamGrabber { get; }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// 采集中设备被拔出
        /// </summary>
        public event EventHandler<EventArgs> ConnectionLost;

        public void Open()
        {
            if (!Attached)
            {
                throw new InvalidOperationException($"Device {info[CameraInfoKey.SerialNumber]} is not attached.");
            }
            IsOpen = true;
            clock.Restart();
        }

        public void Close()
        {
            StreamGrabber.Stop();
            IsOpen = false;
        }

        /// <summary>
        /// 软触发：采集中且触发源为 Software 时送出一帧
        /// </summary>
        public void ExecuteSoftwareTrigger()
        {
            if (StreamGrabber.IsGrabbing && (string)Parameters.Read("TriggerMode") == "On" && (string)Parameters.Read("TriggerSource") == "Software")
            {
                StreamGrabber.Deliver();
            }
        }

        internal bool Attached => CameraFinder.Enumerate().Any(d => d[CameraInfoKey.SerialNumber] == info[CameraInfoKey.SerialNumber]);

        internal void Lost()
        {
            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 按当前图像区域与像素格式生成一帧
        /// </summary>
        internal GrabResult Snap()
        {
            long width = Parameters.Int("Width"), height = Parameters.Int("Height"), offsetY = Parameters.Int("OffsetY");
            bool mono8 = (string)Parameters.Read("PixelFormat") == "Mono8";
            int size = mono8 ? 1 : 2;
            var data = new byte[width * height * size];
            for (long row = 0; row < height; row++)
            {
                for (long at = row * width * size; at < (row + 1) * width * size; at += size)
                {
                    data[at] = (byte)(offsetY + row);
                    if (!mono8)
                    {
                        data[at + 1] = (byte)((offsetY + row) >> 8);
                    }
                }
            }
            return new GrabResult
            {
                PixelTypeValue = mono8 ? PixelType.Mono8 : PixelType.Mono12,
                Width = (int)width,
                Height = (int)height,
                Timestamp = clock.ElapsedMilliseconds,
                PixelData = data,
            };
        }
    }

    #endregion

    #region 采集

    /// <summary>
    /// 取流：无触发时按 ResultingFrameRate 在后台线程出帧
    /// </summary>
    public class StreamGrabber
    {
        private readonly Camera camera;

        private Thread thread;

        private volatile bool grabbing;

        internal StreamGrabber(Camera camera)
        {
            this.camera = camera;
        }

        public event EventHandler<ImageGrabbedEventArgs> ImageGrabbed;

        internal bool IsGrabbing => grabbing;

        public void Start()
        {
            if (grabbing)
            {
                return;
            }
            grabbing = true;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            grabbing = false;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
            thread = null;
        }

        internal void Deliver()
        {
            ImageGrabbed?.Invoke(camera, new ImageGrabbedEventArgs(camera.Snap()));
        }

        private void Run()
        {
            while (grabbing)
            {
                Thread.Sleep(TimeSpan.FromSeconds(1 / (double)camera.Parameters.Read("ResultingFrameRate")));
                if (grabbing && !camera.Attached)
                {
                    grabbing = false;
                    camera.Lost();
                }
                else if (grabbing && (string)camera.Parameters.Read("TriggerMode") == "Off")
                {
                    Deliver();
                }
            }
        }
    }

    /// <summary>
    /// 像素类型
    /// </summary>
    public enum PixelType
    {
        Mono8,
        Mono8signed,
        Mono12,
        Mono12p,
        Mono12packed,
    }

    /// <summary>
    /// 一帧结果
    /// </summary>
    public class GrabResult
    {
        /// <summary>
        /// Always true in this stub, while in pylon a failed or incomplete grab gives false.
        /// </summary>
        public bool GrabSucceeded => true;

        public PixelType PixelTypeValue { get; internal set; }

        public int Width { get; internal set; }

        public int Height { get; internal set; }

        public long Timestamp { get; internal set; }

        public object PixelData { get; internal set; }
    }

    /// <summary>
    /// 取到一帧
    /// </summary>
    public class ImageGrabbedEventArgs : EventArgs
    {
        internal ImageGrabbedEventArgs(GrabResult grabResult)
        {
            GrabResult = grabResult;
        }

        public GrabResult GrabResult { get; }
    }

    #endregion
}
