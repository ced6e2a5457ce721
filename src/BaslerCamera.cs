/*
 * Drives a Basler camera through the pylon .NET API behind the shared Camera base class, by
 * reading and writing named device nodes. OpenCamera must run first. It opens the pylon device
 * kept in basler, forwards its connection-lost and image-grabbed events, and writes a starting
 * setup of binning, band window and full width. StartGrab and StopGrab run the stream grabber, and
 * each successful frame passes through OnImageGrabbed into a GrabData raised by GrabedData. Get
 * methods read a node's value and limits; Set methods write one node and, when the write succeeded
 * and SyncParamChanged is set, raise ParamChanged naming what changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Basler.Pylon;

namespace Cameras.Basler
{
    public class BaslerCamera : Camera
    {
        #region 构造函数

        /// <summary>
        /// Passes both arguments to the base class, then rounds the configured band start and band
        /// count down to even numbers before keeping the pylon-specific device info.
        /// </summary>
        public BaslerCamera(ICameraInfo senser, FigSpecInf inf) : base(senser, inf)
        {
            // A null inf makes the lifted comparison false, so the block is skipped;
            // GetBandStart(1) > 0 is what marks a band window as configured here and in the
            // methods below.
            if (inf?.GetBandStart(1) > 0)
            {
                int step = 2;
                // x - x % step rounds down to a multiple of step; for example, a band start of 37
                // at the current Binning becomes 36 and 36 stays 36.
                inf.BandStart = inf.GetBandStart((int)inf.Binning) - inf.GetBandStart((int)inf.Binning) % step;
            }

            if (Inf?.GetBandNumber(1) > 0)
            {
                int step = 2;
                // The same even rounding is applied to the band count on Inf, so 101 becomes 100.
                Inf.BandNumber = Inf.GetBandNumber((int)Inf.Binning) - Inf.GetBandNumber((int)Inf.Binning) % step;
            }

            // The as cast yields null when senser is not a BaslerCameraInfo; OpenCamera reads
            // senser.Camera, so opening needs a BaslerCameraInfo.
            this.senser = senser as BaslerCameraInfo;
        }

        #endregion

        #region 私有字段

        /// <summary>
        /// Enumeration data from BaslerEnumerate; its Camera property identifies the device that
        /// OpenCamera connects to.
        /// </summary>
        private BaslerCameraInfo senser;//设备信息

        /// <summary>
        /// The pylon device, or null while closed; created in OpenCamera and released in
        /// CloseCamera. Every parameter helper below reads it directly, so they need the camera
        /// opened first.
        /// </summary>
        internal global::Basler.Pylon.Camera basler = null;//Basler相机

        #endregion

        #region 事件

        /// <summary>
        /// 获取到原始数据
        /// </summary>
        public override event GrabedDataEvent GrabedData;

        /// <summary>
        /// 与相机链接断开
        /// </summary>
        public override event ConnectionLostEvent ConnectionLost;

        /// <summary>
        /// 参数更新
        /// </summary>
        public override event ParamChangedEvent ParamChanged;


        #endregion

        #region 相机控制   

        /// <summary>
        /// 打开相机
        /// </summary>
        public override void OpenCamera(params IBaseParam[] param)
        {
            // Opening an already open camera does nothing.
            if (IsOpen) { return; }
            try
            {
                if (basler != null)
                {
                    // A device left over from a failed open is closed before a new one is created.
                    CloseCamera();
                }
                basler = new global::Basler.Pylon.Camera(senser.Camera) ;
                // The pylon event is forwarded without arguments to this class's ConnectionLost.
                basler.ConnectionLost += (o, e) => { ConnectionLost?.Invoke(); };

                // Frames reach OnImageGrabbed once StartGrab starts the stream grabber.
                basler.StreamGrabber.ImageGrabbed += OnImageGrabbed;

                basler.Open();
                // Frame-rate control is switched on so that the AcquisitionFrameRate written by
                // SetAcquisitionFrameRate takes effect; GetAcquisitionFrameRate toggles this flag
                // and leaves it on.
                basler.Parameters[PLCamera.AcquisitionFrameRateEnable].TrySetValue(true);

                //关闭自动曝光
                basler.Parameters[PLCamera.ExposureAuto].TrySetValue("Off");
                // With automatic exposure and gain off, the values set through SetExposureTime and
                // SetGain stay as written. TrySetValue does not throw, so a camera without these
                // nodes still opens.
                basler.Parameters[PLCamera.GainAuto].TrySetValue("Off");
                //按波长设置合并
                if (Inf.FixedCount > 0)
                {
                    // With fixed wavelengths the vertical binning is forced to 4, which matches
                    // GetBandBinning offering only the four-pixel choice in that case.
                    basler.Parameters[PLCamera.BinningVertical].TrySetValue(4);
                }

                var HeightMax = basler.Parameters[PLCamera.HeightMax];
                long OffsetY = 0;
                // Without a band window the frame spans the full sensor height starting at row 0.
                long H = HeightMax.GetValue();

                //设置波段
                if (Inf?.GetBandNumber(1) > 0)
                {
                    // The current band binning selects which band start and count apply; when
                    // FixedCount > 0, GetBandBinning answers four-pixel without reading the
                    // device.
                    int BVal = (int)GetBandBinning().Value;
                    OffsetY += Inf.GetBandStart(BVal);
                    // For example, a band start of 100 and a count of 200 at this binning give
                    // OffsetY 100 and Height 200, rows 100 to 299.
                    H = Inf.GetBandNumber(BVal);
                }

                //关闭ROI
                for (int i = 0; i < 4; i++)
                {
                    // Switches off the four ROI zones Zone0 to Zone3, the same zones that
                    // GetBandROI reports.
                    SetParamEnum("ROIZoneSelector", $"Zone{i}");
                    SetParamEnum("ROIZoneMode", "Off");
                }

                //设置波段
                basler.Parameters[PLCamera.OffsetY].TrySetValue(0);
                // OffsetY is zeroed before Height is written and applied afterwards, so an offset
                // left from earlier cannot cap the height the device accepts; Height plus OffsetY
                // must fit within HeightMax.
                basler.Parameters[PLCamera.Height].TrySetValue(H);
                basler.Parameters[PLCamera.OffsetY].TrySetValue(OffsetY);


                //设置样本
                basler.Parameters[PLCamera.OffsetX].TrySetValue(0);
                var WidthMax = basler.Parameters[PLCamera.WidthMax];
                // Width is set to its maximum with OffsetX at 0, giving full-width frames.
                basler.Parameters[PLCamera.Width].TrySetValue(WidthMax.GetValue());
                // The base OpenCamera runs last, after every device write above has completed
                // without throwing.
                base.OpenCamera(param);
            }
            catch (Exception ex)
            {
                // Any failure closes the partly opened device and then rethrows with the
                // open-failed message and the cause as inner exception. CloseCamera still acts
                // here because it also runs when basler is set but IsOpen is false.
                CloseCamera();
                throw new Exception(ResultErrorMessage.Invoke(EnumResultErrorCode.OpenCameraFailed), ex);
            }
        }

        /// <summary>
        /// 关闭相机
        /// </summary>
        public override void CloseCamera()
        {
            // Returns only when the camera is neither open nor holding a device, so a device
            // created by a failed OpenCamera is still released.
            if (!IsOpen && basler == null) { return; }
            try
            {
                if (basler != null)
                {
                    basler.Close();
                    // Clearing basler lets a later OpenCamera create a fresh device.
                    basler = null;
                }
                base.CloseCamera();

            }
            catch (Exception ex)
            {
                // Failures are rethrown with the close-failed message, wrapping the cause.
                throw new Exception(ResultErrorMessage.Invoke(EnumResultErrorCode.CloseCameraFailed), ex);
            }
        }

        /// <summary>
        /// 开始采集图像
        /// </summary>
        public override void StartGrab()
        {
            // Ignored unless the camera is open and not already grabbing.
            if (!IsOpen || IsGrab) { return; }
            try
            {
                if (basler != null && basler.IsOpen)
                {
                    if (Inf.FixedCount > 0)
                    {
                        // With fixed wavelengths, GetWavelength is called before the stream
                        // starts.
                        this.GetWavelength();
                    }
                    // Continuous acquisition mode is set before the grabber starts. SetValue
                    // throws on failure rather than returning false, which leads to the catch
                    // below.
                    basler.Parameters[PLCamera.AcquisitionMode].SetValue(PLCamera.AcquisitionMode.Continuous);
                    basler.StreamGrabber.Start();
                }
                // The base StartGrab runs even when basler is null or not open.
                base.StartGrab();

            }
            catch (Exception ex)
            {
                throw new Exception(ResultErrorMessage.Invoke(EnumResultErrorCode.StartGrabFailed), ex);
            }
        }

        /// <summary>
        /// 停止采集图像
        /// </summary>
        public override void StopGrab()
        {
            // Ignored unless the camera is open and grabbing.
            if (!IsOpen || !IsGrab) { return; }
            try
            {
                // The null-conditional skips the stop when no device exists, but the base StopGrab
                // still runs.
                basler?.StreamGrabber.Stop();
                base.StopGrab();

            }
            catch (Exception ex)
            {
                throw new Exception(ResultErrorMessage.Invoke(EnumResultErrorCode.StopGrabFailed), ex);
            }

        }

        #endregion

        #region 获取相机链接参数   

        /// <summary>
        /// 采集速度
        /// </summary>
        public override Cameras.Parms.AcquisitionFrameRate GetAcquisitionFrameRate()
        {
            // ResultingFrameRate is read with frame-rate control off, so it reflects the camera's
            // own limit under its current settings rather than the configured rate. Control is
            // then turned back on, so this getter writes to the device.
            basler.Parameters[PLCamera.AcquisitionFrameRateEnable].TrySetValue(false);
            // The max and min read here are overwritten by the next read; only ResultingFrameRate
            // is kept from this call.
            GetParamFloat("ResultingFrameRate", out float ResultingFrameRate, out float MaxAcquisitionFrameRate, out float MinAcquisitionFrameRate);
            basler.Parameters[PLCamera.AcquisitionFrameRateEnable].TrySetValue(true);
            GetParamFloat("AcquisitionFrameRate", out float AcquisitionFrameRate, out MaxAcquisitionFrameRate, out MinAcquisitionFrameRate);

            // The reported rate is the lower of the configured and reachable rates; for example,
            // configured 200 with a reachable 150 gives 150. ResultingFrameRate is passed as the
            // upper limit.
            AcquisitionFrameRate = Math.Min(AcquisitionFrameRate, ResultingFrameRate);
            // The lower limit is raised to at least 0.01, so a device minimum of 0 is reported as
            // 0.01.
            MinAcquisitionFrameRate = Math.Max(0.01f, MinAcquisitionFrameRate);
            return new Cameras.Parms.AcquisitionFrameRate( ResultingFrameRate, MinAcquisitionFrameRate, AcquisitionFrameRate);
        }

        /// <summary>
        /// 曝光时间
        /// </summary>
        public override Cameras.Parms.ExposureTime GetExposureTime()
        {
            GetParamFloat("ExposureTime", out float ExposureTime, out float ExposureTimeMax, out float ExposureTimeMin);
            // The Parms constructor takes the maximum first, then the minimum, then the current
            // value.
            return new Cameras.Parms.ExposureTime(ExposureTimeMax, ExposureTimeMin, ExposureTime);
        }

        /// <summary>
        /// 样本合并 1 ,2,4
        /// </summary>
        public override Cameras.Parms.SampleBinning GetSampleBinning()
        {
            GetParamInteger("BinningHorizontal", out int BinningHorizontal, out int _, out int _, out int _);
            // The device's integer is converted to EnumBinning through its string form, and falls
            // back to 一像素 if parsing fails.
            if (!Enum.TryParse(BinningHorizontal.ToString(), out EnumBinning Binning))
            {
                Binning = EnumBinning.一像素;
            }
            // The offered choices are a fixed list, not read from the device.
            var items = new List<EnumBinning>()
            {
               EnumBinning.一像素,EnumBinning.二像素,EnumBinning.四像素
            };
            return new Cameras.Parms.SampleBinning(items, Binning);
        }

        /// <summary>
        /// 波段合并
        /// </summary>
        public override Cameras.Parms.BandBinning GetBandBinning()
        {
            // With FixedCount > 0 the only choice is four-pixel binning, answered without touching
            // the device, which matches the binning OpenCamera writes.
            if (Inf.FixedCount > 0)
            {
                var items0 = new List<EnumBinning>()
                {
                   EnumBinning.四像素
                };
                return new Cameras.Parms.BandBinning(items0, EnumBinning.四像素);
            }

            // Otherwise the current vertical binning is read and converted the same way as in
            // GetSampleBinning.
            GetParamInteger("BinningVertical", out int BinningVertical, out int _, out int _, out int _);
            if (!Enum.TryParse(BinningVertical.ToString(), out EnumBinning Binning))
            {
                Binning = EnumBinning.一像素;
            }
            var items = new List<EnumBinning>()
            {
               EnumBinning.一像素,EnumBinning.二像素,EnumBinning.四像素
            };
            return new Cameras.Parms.BandBinning(items, Binning);
        }

        /// <summary>
        /// 像素格式
        /// </summary>
        public override Cameras.Parms.PixelFormat GetPixelFormat()
        {
            GetParamEnum("PixelFormat", out string PixelFormat);


            EnumPixelFormat Format;
            // Any device format other than the four Mono names is reported as Format_12.
            switch (PixelFormat)
            {
                case "Mono8":
                    Format = EnumPixelFormat.Format_8;
                    break;
                case "Mono10":
                    Format = EnumPixelFormat.Format_10;
                    break;
                case "Mono12":
                    Format = EnumPixelFormat.Format_12;
                    break;
                case "Mono16":
                    Format = EnumPixelFormat.Format_16;
                    break;
                default:
                    Format = EnumPixelFormat.Format_12;
                    break;
            }
            // Only 8-bit and 12-bit formats are offered, the two that SetPixelFormat accepts; a
            // camera in Mono10 or Mono16 still reports that format as current.
            var items = new List<EnumPixelFormat>()
            {
               EnumPixelFormat.Format_8,EnumPixelFormat.Format_12
            };
            return new Cameras.Parms.PixelFormat(items, Format);
        }

        /// <summary>
        /// 设置采集速度
        /// </summary>
        public override bool SetAcquisitionFrameRate(float frameRate)
        {
            var bl = SetParamFloat("AcquisitionFrameRate", frameRate);
            // ParamChanged is raised only for a successful write while SyncParamChanged is set; a
            // false return notifies nobody.
            if (bl && SyncParamChanged)
            {
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.AcquisitionFrameRate });
            }

            return bl;
        }

        /// <summary>
        /// 曝光时间
        /// </summary>
        public override bool SetExposureTime(float exposureTime)
        {
            var bl = SetParamFloat("ExposureTime", exposureTime);
            if (bl && SyncParamChanged)
            {
                // An exposure change also flags AcquisitionFrameRate, so listeners re-read the
                // frame-rate limits as well.
                ParamChanged?.Invoke(new EnumParamType[]
                {
                  EnumParamType.ExposureTime,EnumParamType.AcquisitionFrameRate
                });
            }

            return bl;
        }

        /// <summary>
        /// 波段(样本)设置
        /// </summary>
        public override Cameras.Parms.Bands GetBands()
        {
            // With fixed wavelengths every Bands field is FixedCount; for example, 8 gives
            // increment, maximum, minimum and value all equal to 8.
            if (Inf.FixedCount > 0)
            {
                var size = (uint)Inf.FixedCount;
                return new Cameras.Parms.Bands(size, size, size, size);
            }
            GetParamInteger("BinningVertical", out int BinningVertical, out var _, out var _, out _);
            // HeightMax supplies the default upper band count; Height supplies the current value,
            // minimum and increment.
            GetParamInteger("HeightMax", out int BandNumber, out var _, out _, out var _);
            GetParamInteger("Height", out int Height, out var _, out int min, out int inc);

            if (Inf?.GetBandNumber(1) > 0)
            {
                // A configured band window replaces the maximum with its band count at the current
                // vertical binning.
                BandNumber = Inf.GetBandNumber(BinningVertical);
            }

            // Argument order is increment, maximum, minimum, current value.
            return new Cameras.Parms.Bands((uint)inc, (uint)BandNumber, (uint)min, (uint)Height);
        }

        /// <summary>
        /// 波段(样本)设置
        /// </summary>
        public override Cameras.Parms.Samples GetSamples()
        {
            GetParamInteger("BinningHorizontal", out int BinningHorizontal, out var _, out _, out var _);
            GetParamInteger("SensorWidth", out int SensorWidth, out var _, out _, out var _);
            // Integer division; for example, a SensorWidth of 1936 at binning 2 gives (1936 - 16)
            // / 2 = 960.
            var sizeMax = (SensorWidth - 16) / BinningHorizontal;
            GetParamInteger("Width", out int Width, out var _, out int min, out int inc);
            // Same order as Bands: increment, maximum, minimum, current width.
            return new Cameras.Parms.Samples((uint)inc, (uint)sizeMax, (uint)min, (uint)Width);
        }

        /// <summary>
        /// 触发模式
        /// </summary>
        public override Cameras.Parms.TriggerMode GetTriggerMode()
        {
            GetParamEnum("TriggerMode", out string TriggerMode);
            GetParamEnum("TriggerSource", out string TriggerSource);

            EnumTriggerMode TMode;
            // A TriggerMode of Off decides the result regardless of the source; otherwise the
            // source decides.
            if (TriggerMode == "Off")
                TMode = EnumTriggerMode.Off;
            else
            {
                switch (TriggerSource)
                {
                    case "Software":
                        TMode = EnumTriggerMode.Software;
                        break;
                    case "Line1":
                        TMode = EnumTriggerMode.Line1;
                        break;
                    case "Line3":
                        // The device source Line3 is reported as Line2, the reverse of
                        // SetTriggerMode's mapping; any unlisted source shows as Line1.
                        TMode = EnumTriggerMode.Line2;
                        break;
                    default:
                        TMode = EnumTriggerMode.Line1;
                        break;
                }

            }

            var items = new List<EnumTriggerMode>()
            {
                EnumTriggerMode.Off,EnumTriggerMode.Software,EnumTriggerMode.Line1,EnumTriggerMode.Line2
            };
            return new Cameras.Parms.TriggerMode(items, TMode);
        }

        /// <summary>
        /// 触发方式
        /// </summary>
        public override Cameras.Parms.TriggerActivation GetTriggerActivation()
        {
            GetParamEnum("TriggerActivation", out string TriggerActivation);
            EnumTriggerActivation TMode;
            switch (TriggerActivation)
            {
                case "RisingEdge":
                    TMode = EnumTriggerActivation.RisingEdge;
                    break;
                case "FallingEdge":
                    TMode = EnumTriggerActivation.FallingEdge;
                    break;

                default:
                    // Any other activation name is reported as RisingEdge.
                    TMode = EnumTriggerActivation.RisingEdge;
                    break;
            }

            var items = new List<EnumTriggerActivation>()
            {
                EnumTriggerActivation.RisingEdge,EnumTriggerActivation.FallingEdge
            };
            return new Cameras.Parms.TriggerActivation(items, TMode);
        }


        /// <summary>
        /// 背景场
        /// </summary>
        /// <returns></returns>
        public override Cameras.Parms.BandROI GetBandROI()
        {
            List<Cameras.Parms.BandZone> BandZones = new List<Cameras.Parms.BandZone>();
            // BVal is read once and used to look up the band count for all four zones.
            GetParamInteger("BinningVertical", out int BVal, out var _, out var _, out var _);
            for (int i = 0; i < 4; i++)
            {
                // Selecting a zone makes the following ROIZoneMode, ROIZoneSize and ROIZoneOffset
                // reads refer to it; the selector is left on Zone3 after the loop.
                SetParamEnum("ROIZoneSelector", $"Zone{i}");
                GetParamEnum("ROIZoneMode", out string ROIZoneMode);

                // S and O are the smallest allowed size and offset; SInc and OInc are their step
                // sizes.
                GetParamInteger("ROIZoneSize", out int ROIZoneSize, out int SMax, out int S, out int SInc);
                GetParamInteger("ROIZoneOffset", out int ROIZoneOffset, out _, out var O, out int OInc);

                // This local IsOpen hides the inherited IsOpen inside the loop.
                bool IsOpen = ROIZoneMode == "On";
                if (IsOpen)
                {
                    // The size limit adds back the current offset, so a device size maximum of 300
                    // with offset 100 gives 400. The offset may then go up to that limit minus the
                    // smallest size.
                    var ROIZoneSizeMax = SMax + ROIZoneOffset;
                    var ROIZoneOffsetMax = ROIZoneSizeMax - S;
                    //设置波段
                    if (Inf?.GetBandNumber(1) > 0)
                    {
                        // With a band window, the limits are measured within the band rather than
                        // across the full sensor.
                        ROIZoneSizeMax = Inf.GetBandNumber(BVal);
                        ROIZoneOffsetMax = ROIZoneSizeMax - S;
                        // The offset is made relative to the band start. Offset 120 with band
                        // start 100 gives min(120, 20) = 20, and offset 50 gives min(50, 0) = 0.
                        ROIZoneOffset = Math.Min(ROIZoneOffset, Math.Max(ROIZoneOffset - Inf.GetBandStart(BVal), 0));
                        ROIZoneSize = Math.Min(ROIZoneSize, ROIZoneSizeMax);
                        // A zone whose size fills the whole band is reported as closed.
                        IsOpen = ROIZoneSize != ROIZoneSizeMax;
                    }
                    BandZones.Add(new Cameras.Parms.BandZone(i, IsOpen, new Cameras.Parms.Integer(ROIZoneOffsetMax, O, OInc, ROIZoneOffset), new Cameras.Parms.Integer(ROIZoneSizeMax, S, SInc, ROIZoneSize)));
                }
                else
                {
                    var ROIZoneSizeMax = SMax + ROIZoneOffset;
                    var ROIZoneOffsetMax = ROIZoneSizeMax - S;
                    //设置波段
                    if (Inf?.GetBandNumber(1) > 0)
                    {
                        ROIZoneSizeMax = Inf.GetBandNumber(BVal);
                        ROIZoneOffsetMax = ROIZoneSizeMax - S;
                    }
                    // Closed zones are reported with offset 0 and a size equal to their maximum,
                    // covering the full range.
                    BandZones.Add(new Cameras.Parms.BandZone(i, IsOpen, new Cameras.Parms.Integer(ROIZoneOffsetMax, O, OInc, 0), new Cameras.Parms.Integer(ROIZoneSizeMax, S, SInc, ROIZoneSizeMax)));
                }
            }
            return new Cameras.Parms.BandROI(BandZones);
        }

        /// <summary>
        /// 增益 
        /// </summary>
        public override Cameras.Parms.Gain GetGain()
        {
            GetParamFloat("Gain", out var Gain, out float GainMax, out float GainMin);
            return new Cameras.Parms.Gain(GainMax, GainMin, Gain);
        }

        /// <summary>
        /// 曝光模式
        /// </summary>
        public override Cameras.Parms.ExposureMode GetExposureMode()
        {
            // The choices come from the entries the device lists for ExposureAuto.
            GetParamEnum("ExposureAuto", out string ExposureAuto, out List<string> ExposureAutos);
            var items = new List<EnumExposureMode>();
            foreach (var item in ExposureAutos)
            {
                // CastExposureAuto throws NotSupportedException for any entry other than Off, Once
                // or Continuous, so one such entry makes the whole call throw.
                items.Add(CastExposureAuto(item));
            }
            return new Cameras.Parms.ExposureMode(items, CastExposureAuto(ExposureAuto));
        }

        /// <summary>
        /// 样本正反向
        /// </summary>
        public override Cameras.Parms.SampleDirection GetSampleDirection()
        {
            GetParamBoolean("ReverseX", out bool ReverseX);
            // A ReverseX of true means reverse; both directions are always offered.
            EnumDirection ED = ReverseX ? EnumDirection.Reverse : EnumDirection.Forward;
            List<EnumDirection> EDs = new List<EnumDirection>() { EnumDirection.Forward, EnumDirection.Reverse };
            return new Cameras.Parms.SampleDirection(EDs, ED);
        }

        /// <summary>
        /// 波段正反向
        /// </summary>
        public override Cameras.Parms.BandDirection GetBandDirection()
        {
            GetParamBoolean("ReverseY", out bool ReverseY);
            EnumDirection ED = ReverseY ? EnumDirection.Reverse : EnumDirection.Forward;
            List<EnumDirection> EDs = new List<EnumDirection>() { EnumDirection.Forward, EnumDirection.Reverse };
            return new Cameras.Parms.BandDirection(EDs, ED);
        }

        /// <summary>
        /// 像素格式
        /// </summary>
        public override bool SetPixelFormat(EnumPixelFormat pixelFormat)
        {
            string value;
            switch (pixelFormat)
            {
                case EnumPixelFormat.Format_8:
                    value = "Mono8";
                    break;
                case EnumPixelFormat.Format_12:
                    value = "Mono12";
                    break;
                // Only Format_8 and Format_12 are mapped; any other format returns false without
                // writing to the device.
                default:
                    return false;

            }
            var bl = SetParamEnum("PixelFormat", value);
            if (bl && SyncParamChanged)
            {
                // A pixel format change also flags AcquisitionFrameRate for listeners.
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.PixelFormat, EnumParamType.AcquisitionFrameRate });
            }

            return bl;
        }

        /// <summary>
        /// 触发模式
        /// </summary>
        public override bool SetTriggerMode(EnumTriggerMode triggerMode)
        {

            string value = string.Empty;
            switch (triggerMode)
            {
                case EnumTriggerMode.Off:
                    break;
                case EnumTriggerMode.Software:
                    value = "Software";
                    break;
                case EnumTriggerMode.Line1:
                    value = "Line1";
                    break;
                case EnumTriggerMode.Line2:
                    // Line2 is written as the device source Line3, which is the pairing
                    // GetTriggerMode reads back.
                    value = "Line3";
                    break;
                default:
                    return false;
            }

            bool bl;
            if (triggerMode == EnumTriggerMode.Off)
            {
                // Turning triggering off leaves TriggerSource as it was.
                bl = SetParamEnum("TriggerMode", "Off");
            }
            else
            {
                bl = SetParamEnum("TriggerMode", "On");
                // The source is written only after TriggerMode On succeeded; either failure
                // returns false and raises no ParamChanged.
                if (bl)
                {
                    bl = SetParamEnum("TriggerSource", value);
                }
            }
            if (bl && SyncParamChanged)
            {
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.TriggerMode });
            }

            return bl;
        }

        /// <summary>
        /// 触发方式
        /// </summary>
        public override bool SetTriggerActivation(EnumTriggerActivation triggerActivation)
        {
            var value = string.Empty;
            switch (triggerActivation)
            {
                case EnumTriggerActivation.RisingEdge:
                    value = "RisingEdge";
                    break;
                case EnumTriggerActivation.FallingEdge:
                    value = "FallingEdge";
                    break;
            }

            var bl = SetParamEnum("TriggerActivation", value);
            if (bl && SyncParamChanged)
            {
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.TriggerActivation });
            }

            return bl;
        }

        /// <summary>
        /// 增益值
        /// </summary>
        public override bool SetGain(float gain)
        {
            var bl = SetParamFloat("Gain", gain);
            if (bl && SyncParamChanged)
            {
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.Gain });
            }

            return bl;
        }

        /// <summary>
        /// 曝光模式
        /// </summary>
        public override bool SetExposureMode(EnumExposureMode exposureAuto)
        {
            var value = CastExposureAuto(exposureAuto);
            var bl = SetParamEnum("ExposureAuto", value);
            if (bl && SyncParamChanged)
            {
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.ExposureMode });
            }

            return bl;
        }

        /// <summary>
        /// 样本方向
        /// </summary>
        public override bool SetSampleDirection(EnumDirection direction)
        {
            var value = direction == EnumDirection.Reverse;
            // Reverse writes true to ReverseX; Forward and any other value write false.
            var bl = SetParamBoolean("ReverseX", value);
            if (bl && SyncParamChanged)
            {
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.SampleDirection });
            }

            return bl;
        }

        /// <summary>
        /// 波段方向
        /// </summary>
        public override bool SetBandDirection(EnumDirection direction)
        {
            var value = direction == EnumDirection.Reverse;
            var bl = SetParamBoolean("ReverseY", value);
            if (bl && SyncParamChanged)
            {
                // Flipping the band direction also flags BandROI, so listeners re-read the zone
                // geometry.
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.BandROI, EnumParamType.BandDirection });
            }

            return bl;
        }

        /// <summary>
        /// 软件强制触发
        /// </summary>
        /// <returns></returns>
        public override bool SoftwareTrigger()
        {
            // Returns false instead of throwing when the trigger command fails.
            return SetSoftwareTrigger();
        }

        /// <summary>
        /// 获取偏移量
        /// </summary>
        /// <returns></returns>
        public override Cameras.Parms.DigitalShift GetDigitalShift()
        {
            GetParamFloat("DigitalShift", out var DigitalShift, out var Max, out var Min);
            return new Cameras.Parms.DigitalShift(Max, Min, DigitalShift);
        }

        /// <summary>
        /// 设置偏移量
        /// </summary>
        /// <param name="digitalShift"></param>
        /// <returns></returns>
        public override bool SetDigitalShift(float digitalShift)
        {
            var bl = SetParamFloat("DigitalShift", digitalShift);
            if (bl && SyncParamChanged)
            {
                ParamChanged?.Invoke(new EnumParamType[] { EnumParamType.DigitalShift });
            }

            return bl;
        }
        #endregion

        #region 图像采集

        /// <summary>
        /// Handles each frame that the stream grabber delivers after StartGrab.
        /// </summary>
        private void OnImageGrabbed(Object sender, ImageGrabbedEventArgs e)
        {

            // Any exception in this handler, including one from a GrabedData subscriber, is
            // swallowed, so that frame is lost without notice.
            try
            {
                // Failed grabs are dropped silently.
                if (e.GrabResult.GrabSucceeded)
                {
                    EnumPixelFormat? PixelFormat = null;
                    // Only 8-bit and 12-bit mono pixel types are mapped; any other type leaves
                    // PixelFormat null and the frame is dropped.
                    switch (e.GrabResult.PixelTypeValue)
                    {
                        case PixelType.Mono8:
                        case PixelType.Mono8signed:
                            PixelFormat = EnumPixelFormat.Format_8;
                            break;

                        case PixelType.Mono12:
                        case PixelType.Mono12p:
                        case PixelType.Mono12packed:
                            PixelFormat = EnumPixelFormat.Format_12;
                            break;


                    }

                    if (PixelFormat != null)
                    {
                        // Width becomes Samples and Height becomes Bands. ToArray copies the pixel
                        // bytes into a new array handed to listeners.
                        var grabData = new GrabData
                        {
                            Samples = (uint)e.GrabResult.Width,
                            Bands = (uint)e.GrabResult.Height,
                            Milliseconds = e.GrabResult.Timestamp,
                            PixelFormat = PixelFormat.Value,
                            Values = ((byte[])e.GrabResult.PixelData).ToArray()

                        };
                        if (FixedWaveIndexs?.Length > 0)
                        {
                            // When fixed wavelength indexes exist, SKIPBank processes grabData
                            // with them before it is raised.
                            Cameras.Tools.GrabDataHandler.SKIPBank(grabData, FixedWaveIndexs);
                        }
                        GrabedData?.Invoke(grabData);
                    }
                }
            }
            catch { }

        }

        #endregion

        #region Basler相机设置参数

        /// <summary>
        /// 获取布尔参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private bool GetParamBoolean(string nodeName, out bool value)
        {
            try
            {
                // Returns true or throws; this helper never returns false.
                value = basler.Parameters[new BooleanName(nodeName)].GetValue();
                return true;
            }
            catch (Exception ex)
            {
                // Node errors are rethrown with the node name in the message, as in every helper
                // below.
                throw new Exception($"获取{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 获取枚举参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <param name="values">参数值</param>
        /// <returns></returns>
        private bool GetParamEnum(string nodeName, out string value, out List<string> values)
        {
            try
            {
                value = basler.Parameters[new EnumName(nodeName)].GetValue();
                // values holds all entries that the enum node reports through GetAllValues.
                values = basler.Parameters[new EnumName(nodeName)].GetAllValues().ToList();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception($"获取{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 获取枚举参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private bool GetParamEnum(string nodeName, out string value)
        {
            try
            {
                value = basler.Parameters[new EnumName(nodeName)].GetValue();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception($"获取{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 获取字符串参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private bool GetParamString(string nodeName, out string value)
        {
            try
            {
                value = basler.Parameters[new StringName(nodeName)].GetValue();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception($"获取{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 获取浮点型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <param name="max">参数值上限</param>
        /// <param name="min">参数值下限</param>
        /// <returns></returns>
        private void GetParamFloat(string nodeName, out float value, out float max, out float min)
        {
            try
            {
                var paraFloat = basler.Parameters[new FloatName(nodeName)];
                // The device limits and value are narrowed from double to float.
                min = (float)paraFloat.GetMinimum();
                max = (float)paraFloat.GetMaximum();
                value = Convert.ToSingle(paraFloat.GetValue());
            }
            catch (Exception ex)
            {
                throw new Exception($"获取{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 获取整数型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <param name="max">参数值上限</param>
        /// <param name="min">参数值下限</param>
        /// <returns></returns>
        private void GetParamInteger(string nodeName, out int value, out int max, out int min, out int inc)
        {
            try
            {
                var paraInteger = basler.Parameters[new IntegerName(nodeName)];
                // Limits, increment and value are narrowed from long to int.
                min = (int)paraInteger.GetMinimum();
                max = (int)paraInteger.GetMaximum();
                inc = (int)paraInteger.GetIncrement();
                value = (int)paraInteger.GetValue();
            }
            catch (Exception ex)
            {
                throw new Exception($"获取{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 设置布尔型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private bool SetParamBoolean(string nodeName, bool value)
        {
            try
            {
                // TrySetValue does not throw when the node is missing or read-only: these setters
                // return false when nothing was written.
                return basler.Parameters[new BooleanName(nodeName)].TrySetValue(value);
            }
            catch (Exception ex)
            {
                throw new Exception($"设置{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 设置枚举型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private bool SetParamEnum(string nodeName, string value)
        {
            try
            {
                return basler.Parameters[new EnumName(nodeName)].TrySetValue(value);
            }
            catch (Exception ex)
            {
                throw new Exception($"设置{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 设置字符串型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private bool SetParamString(string nodeName, string value)
        {
            try
            {
                return basler.Parameters[new StringName(nodeName)].TrySetValue(value);
            }
            catch (Exception ex)
            {
                throw new Exception($"设置{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 设置浮点型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <param name="max">参数值上限</param>
        /// <param name="min">参数值下限</param>
        /// <returns></returns>
        private bool SetParamFloat(string nodeName, float value, float max, float min)
        {
            //矫正参数值
            value = (value > max ? max : value < min ? min : value);
            // The clamp above pulls the value into the range from min to max; for example, 150
            // with max 100 becomes 100, and -3 with min 0 becomes 0.
            try
            {
                return basler.Parameters[new FloatName(nodeName)].TrySetValue(value);
            }
            catch (Exception ex)
            {
                throw new Exception($"设置{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 设置浮点型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private bool SetParamFloat(string nodeName, float value)
        {
            try
            {
                return basler.Parameters[new FloatName(nodeName)].TrySetValue(value);
            }
            catch (Exception ex)
            {
                throw new Exception($"设置{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 设置整数型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <param name="max">参数值上限</param>
        /// <param name="min">参数值下限</param>
        /// <returns></returns>
        private bool SetParamInteger(string nodeName, int value, int max, int min, int inc)
        {
            //矫正参数值
            value = value % inc == 0 ? value : value - value % inc;
            // The value is first rounded toward zero to a multiple of inc and then clamped. With
            // inc 4, 37 becomes 36, and a max of 30 then gives 30; -5 becomes -4 because the C#
            // remainder keeps the sign.
            value = (value > max ? max : value < min ? min : value);
            try
            {
                return basler.Parameters[new IntegerName(nodeName)].TrySetValue(value);
            }
            catch (Exception ex)
            {
                throw new Exception($"设置{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 设置整数型参数值
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private bool SetParamInteger(string nodeName, int value)
        {
            try
            {
                return basler.Parameters[new IntegerName(nodeName)].TrySetValue(value);
            }
            catch (Exception ex)
            {
                throw new Exception($"设置{nodeName}值失败", ex);
            }
        }

        /// <summary>
        /// 执行一次软触发命令
        /// </summary>
        /// <returns></returns>
        private bool SetSoftwareTrigger()
        {
            try
            {
                basler.ExecuteSoftwareTrigger();
                return true;
            }
            catch
            {
                // Any exception from the trigger command becomes a false return.
                return false;
            }
        }

        #region 设置转换 私有方法

        /// <summary>
        /// Maps the device's ExposureAuto names to EnumExposureMode; any other name throws
        /// NotSupportedException.
        /// </summary>
        private EnumExposureMode CastExposureAuto(string item)
        {
            switch (item)
            {
                case "Off":
                    return EnumExposureMode.Off;
                case "Once":
                    return EnumExposureMode.Once;
                case "Continuous":
                    return EnumExposureMode.Continuous;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The reverse mapping, used by SetExposureMode; an unmapped value throws
        /// NotSupportedException before anything is written.
        /// </summary>
        private string CastExposureAuto(EnumExposureMode exposureAuto)
        {
            switch (exposureAuto)
            {
                case EnumExposureMode.Off:
                    return "Off";
                case EnumExposureMode.Once:
                    return "Once";
                case EnumExposureMode.Continuous:
                    return "Continuous";
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        #endregion
    }
}
