using System.Collections.Generic;

namespace Cameras
{
    #region 接口与委托

    /// <summary>
    /// 相机信息
    /// </summary>
    public interface ICameraInfo
    {
        /// <summary>
        /// 传感器类型
        /// </summary>
        EnumSensorType SensorType { get; }

        /// <summary>
        /// 传感器序列号
        /// </summary>
        string SensorSN { get; }

        /// <summary>
        /// 连接方式
        /// </summary>
        EnumConnectionMethod ConnectionMethod { get; }
    }

    /// <summary>
    /// 参数基接口
    /// </summary>
    public interface IBaseParam
    {
    }

    /// <summary>
    /// 获取到原始数据
    /// </summary>
    public delegate void GrabedDataEvent(GrabData data);

    /// <summary>
    /// 与相机链接断开
    /// </summary>
    public delegate void ConnectionLostEvent();

    /// <summary>
    /// 参数更新
    /// </summary>
    public delegate void ParamChangedEvent(EnumParamType[] types);

    #endregion

    #region 数据

    /// <summary>
    /// 一帧原始数据，每行一个波段，每行 Samples 个像素
    /// </summary>
    public class GrabData
    {
        /// <summary>
        /// 样本数
        /// </summary>
        public uint Samples { get; set; }

        /// <summary>
        /// 波段数
        /// </summary>
        public uint Bands { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        public long Milliseconds { get; set; }

        /// <summary>
        /// 像素格式
        /// </summary>
        public EnumPixelFormat PixelFormat { get; set; }

        /// <summary>
        /// 像素值，8位一个字节，其余两个字节
        /// </summary>
        public byte[] Values { get; set; }
    }

    /// <summary>
    /// 光谱配置：波段窗口、波长表与固定波段
    /// </summary>
    public class FigSpecInf
    {
        /// <summary>
        /// 给出波段起点与波段数时的合并
        /// </summary>
        public EnumBinning Binning { get; set; } = EnumBinning.一像素;

        /// <summary>
        /// 波段起点
        /// </summary>
        public int BandStart { get; set; }

        /// <summary>
        /// 波段数，0 为不设窗口
        /// </summary>
        public int BandNumber { get; set; }

        /// <summary>
        /// 传感器每行（一像素合并）的波长
        /// </summary>
        public double[] Wavelengths { get; set; }

        /// <summary>
        /// 固定波段的波长
        /// </summary>
        public double[] FixedWaves { get; set; }

        /// <summary>
        /// 固定波段数，0 为没有
        /// </summary>
        public int FixedCount => FixedWaves?.Length ?? 0;

        /// <summary>
        /// 指定合并下的波段起点
        /// </summary>
        public int GetBandStart(int binning)
        {
            return BandStart * (int)Binning / binning;
        }

        /// <summary>
        /// 指定合并下的波段数
        /// </summary>
        public int GetBandNumber(int binning)
        {
            return BandNumber * (int)Binning / binning;
        }
    }

    /// <summary>
    /// 错误信息
    /// </summary>
    public static class ResultErrorMessage
    {
        private static readonly Dictionary<EnumResultErrorCode, string> messages = new Dictionary<EnumResultErrorCode, string>
        {
            [EnumResultErrorCode.OpenCameraFailed] = "打开相机失败",
            [EnumResultErrorCode.CloseCameraFailed] = "关闭相机失败",
            [EnumResultErrorCode.StartGrabFailed] = "开始采集失败",
            [EnumResultErrorCode.StopGrabFailed] = "停止采集失败",
            [EnumResultErrorCode.CameraEnumeratorFailed] = "枚举相机失败",
        };

        /// <summary>
        /// 获取错误信息
        /// </summary>
        public static string Invoke(EnumResultErrorCode code)
        {
            return messages[code];
        }
    }

    #endregion
}
