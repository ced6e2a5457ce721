using System;
using System.Collections.Generic;
using System.Linq;

namespace Cameras
{
    /// <summary>
    /// 相机基类
    /// </summary>
    public abstract class Camera
    {
        #region 构造函数

        public Camera(ICameraInfo senser, FigSpecInf inf)
        {
            Inf = inf;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 光谱配置
        /// </summary>
        public FigSpecInf Inf { get; }

        /// <summary>
        /// 相机已打开
        /// </summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// 正在采集
        /// </summary>
        public bool IsGrab { get; private set; }

        /// <summary>
        /// 设置参数时是否通知参数更新
        /// </summary>
        public bool SyncParamChanged { get; set; } = true;

        /// <summary>
        /// 固定波段在当前波段中的序号
        /// </summary>
        public int[] FixedWaveIndexs { get; private set; }

        #endregion

        #region 事件

        /// <summary>
        /// 获取到原始数据
        /// </summary>
        public abstract event GrabedDataEvent GrabedData;

        /// <summary>
        /// 与相机链接断开
        /// </summary>
        public abstract event ConnectionLostEvent ConnectionLost;

        /// <summary>
        /// 参数更新
        /// </summary>
        public abstract event ParamChangedEvent ParamChanged;

        #endregion

        #region 相机控制

        /// <summary>
        /// 打开相机
        /// </summary>
        public virtual void OpenCamera(params IBaseParam[] param)
        {
            IsOpen = true;
        }

        /// <summary>
        /// 关闭相机
        /// </summary>
        public virtual void CloseCamera()
        {
            IsOpen = false;
            IsGrab = false;
        }

        /// <summary>
        /// 开始采集图像
        /// </summary>
        public virtual void StartGrab()
        {
            IsGrab = true;
        }

        /// <summary>
        /// 停止采集图像
        /// </summary>
        public virtual void StopGrab()
        {
            IsGrab = false;
        }

        /// <summary>
        /// 软件强制触发
        /// </summary>
        public abstract bool SoftwareTrigger();

        #endregion

        #region 波长

        /// <summary>
        /// 当前输出的每个波段的波长，合并的波段取所含传感器行的平均值；有固定波段时同时求出最近波段的序号
        /// </summary>
        public double[] GetWavelength()
        {
            int b = (int)GetBandBinning().Value;
            int start = 0;
            int count = Inf.Wavelengths.Length / b;
            if (Inf.GetBandNumber(1) > 0)
            {
                start = Inf.GetBandStart(b);
                count = Inf.GetBandNumber(b);
            }
            var waves = Enumerable.Range(start, count).Select(row => Inf.Wavelengths.Skip(row * b).Take(b).Average()).ToArray();
            if (Inf.FixedCount > 0)
            {
                FixedWaveIndexs = Inf.FixedWaves.Select(w => Enumerable.Range(0, count).OrderBy(i => Math.Abs(waves[i] - w)).First()).ToArray();
            }
            return waves;
        }

        #endregion

        #region 获取参数

        /// <summary>
        /// 采集速度
        /// </summary>
        public abstract Parms.AcquisitionFrameRate GetAcquisitionFrameRate();

        /// <summary>
        /// 曝光时间
        /// </summary>
        public abstract Parms.ExposureTime GetExposureTime();

        /// <summary>
        /// 样本合并
        /// </summary>
        public abstract Parms.SampleBinning GetSampleBinning();

        /// <summary>
        /// 波段合并
        /// </summary>
        public abstract Parms.BandBinning GetBandBinning();

        /// <summary>
        /// 像素格式
        /// </summary>
        public abstract Parms.PixelFormat GetPixelFormat();

        /// <summary>
        /// 波段设置
        /// </summary>
        public abstract Parms.Bands GetBands();

        /// <summary>
        /// 样本设置
        /// </summary>
        public abstract Parms.Samples GetSamples();

        /// <summary>
        /// 触发模式
        /// </summary>
        public abstract Parms.TriggerMode GetTriggerMode();

        /// <summary>
        /// 触发方式
        /// </summary>
        public abstract Parms.TriggerActivation GetTriggerActivation();

        /// <summary>
        /// 背景场
        /// </summary>
        public abstract Parms.BandROI GetBandROI();

        /// <summary>
        /// 增益
        /// </summary>
        public abstract Parms.Gain GetGain();

        /// <summary>
        /// 曝光模式
        /// </summary>
        public abstract Parms.ExposureMode GetExposureMode();

        /// <summary>
        /// 样本正反向
        /// </summary>
        public abstract Parms.SampleDirection GetSampleDirection();

        /// <summary>
        /// 波段正反向
        /// </summary>
        public abstract Parms.BandDirection GetBandDirection();

        /// <summary>
        /// 获取偏移量
        /// </summary>
        public abstract Parms.DigitalShift GetDigitalShift();

        #endregion

        #region 设置参数

        /// <summary>
        /// 设置采集速度
        /// </summary>
        public abstract bool SetAcquisitionFrameRate(float frameRate);

        /// <summary>
        /// 设置曝光时间
        /// </summary>
        public abstract bool SetExposureTime(float exposureTime);

        /// <summary>
        /// 设置像素格式
        /// </summary>
        public abstract bool SetPixelFormat(EnumPixelFormat pixelFormat);

        /// <summary>
        /// 设置触发模式
        /// </summary>
        public abstract bool SetTriggerMode(EnumTriggerMode triggerMode);

        /// <summary>
        /// 设置触发方式
        /// </summary>
        public abstract bool SetTriggerActivation(EnumTriggerActivation triggerActivation);

        /// <summary>
        /// 设置增益值
        /// </summary>
        public abstract bool SetGain(float gain);

        /// <summary>
        /// 设置曝光模式
        /// </summary>
        public abstract bool SetExposureMode(EnumExposureMode exposureAuto);

        /// <summary>
        /// 设置样本方向
        /// </summary>
        public abstract bool SetSampleDirection(EnumDirection direction);

        /// <summary>
        /// 设置波段方向
        /// </summary>
        public abstract bool SetBandDirection(EnumDirection direction);

        /// <summary>
        /// 设置偏移量
        /// </summary>
        public abstract bool SetDigitalShift(float digitalShift);

        #endregion
    }

    /// <summary>
    /// 相机枚举器基类
    /// </summary>
    public abstract class Enumerate
    {
        /// <summary>
        /// 获取相机
        /// </summary>
        public abstract List<ICameraInfo> GetCameras();
    }
}
