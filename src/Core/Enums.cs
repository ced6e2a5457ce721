/*
 * Enumerations used across the camera layer for binning, pixel formats, trigger and exposure
 * settings, parameter-change reports, sensor and connection kinds, and error codes.
 */
namespace Cameras
{
    #region 枚举

    /// <summary>
    /// 合并，值为合并的像素数
    /// </summary>
    public enum EnumBinning
    {
        /// <summary>
        /// Casting gives the pixel count: FigSpecInf.GetBandStart(4) with BandStart 40 at 一像素
        /// returns 40 * 1 / 4 = 10.
        /// </summary>
        一像素 = 1,
        二像素 = 2,
        四像素 = 4,
    }

    /// <summary>
    /// 像素格式
    /// </summary>
    public enum EnumPixelFormat
    {
        /// <summary>
        /// Format_8 alone is one byte per pixel; GrabDataHandler and the example treat every other
        /// format as two bytes.
        /// </summary>
        Format_8,
        Format_10,
        Format_12,
        Format_16,
    }

    /// <summary>
    /// 参数类型
    /// </summary>
    public enum EnumParamType
    {
        AcquisitionFrameRate,
        ExposureTime,
        Gain,
        DigitalShift,
        ExposureMode,
        PixelFormat,
        TriggerMode,
        TriggerActivation,
        SampleDirection,
        BandDirection,
        BandROI,
    }

    /// <summary>
    /// 触发模式
    /// </summary>
    public enum EnumTriggerMode
    {
        Off,
        Software,
        Line1,
        Line2,
    }

    /// <summary>
    /// 触发方式
    /// </summary>
    public enum EnumTriggerActivation
    {
        RisingEdge,
        FallingEdge,
    }

    /// <summary>
    /// 曝光模式
    /// </summary>
    public enum EnumExposureMode
    {
        Off,
        Once,
        Continuous,
    }

    /// <summary>
    /// 方向
    /// </summary>
    public enum EnumDirection
    {
        Forward,
        Reverse,
    }

    /// <summary>
    /// 传感器类型
    /// </summary>
    public enum EnumSensorType
    {
        MatrixCamera,
    }

    /// <summary>
    /// 连接方式
    /// </summary>
    public enum EnumConnectionMethod
    {
        USB2Win,
        USB3Lin,
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public enum EnumResultErrorCode
    {
        /// <summary>
        /// Each code has a text in ResultErrorMessage; a code added here without one makes
        /// ResultErrorMessage.Invoke throw KeyNotFoundException.
        /// </summary>
        OpenCameraFailed,
        CloseCameraFailed,
        StartGrabFailed,
        StopGrabFailed,
        CameraEnumeratorFailed,
    }

    #endregion
}
