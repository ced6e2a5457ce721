/*
 * Read-only parameter values returned by the camera getters: numeric ranges with a current value,
 * option lists with a current item, sizes with a step, and band zones grouped into a band ROI.
 * Every property is set once by a constructor. The concrete classes add nothing but their type, so
 * a caller tells parameters apart by class. All of them implement the empty IBaseParam, which is
 * the type Camera.OpenCamera accepts.
 */
using System.Collections.Generic;

namespace Cameras.Parms
{
    #region 参数基类

    /// <summary>
    /// 浮点参数：上限、下限、当前值
    /// </summary>
    public abstract class FloatParam : IBaseParam
    {
        /// <summary>
        /// Arguments go maximum, minimum, current; nothing here ties the value to the range.
        /// </summary>
        protected FloatParam(float max, float min, float value)
        {
            Max = max;
            Min = min;
            Value = value;
        }

        public float Max { get; }

        public float Min { get; }

        /// <summary>
        /// Max, Min and Value are fixed after construction, so a changed setting shows only in a
        /// new object.
        /// </summary>
        public float Value { get; }
    }

    /// <summary>
    /// 选项参数：可选项、当前值
    /// </summary>
    public abstract class ListParam<T> : IBaseParam
    {
        /// <summary>
        /// The list is stored as given, not copied, so later changes the caller makes to it show
        /// through Items.
        /// </summary>
        protected ListParam(List<T> items, T value)
        {
            Items = items;
            Value = value;
        }

        public List<T> Items { get; }

        public T Value { get; }
    }

    /// <summary>
    /// 尺寸参数：步长、上限、下限、当前值
    /// </summary>
    public abstract class SizeParam : IBaseParam
    {
        /// <summary>
        /// This order puts the step first: step, maximum, minimum, current.
        /// </summary>
        protected SizeParam(uint inc, uint max, uint min, uint value)
        {
            Inc = inc;
            Max = max;
            Min = min;
            Value = value;
        }

        public uint Inc { get; }

        public uint Max { get; }

        public uint Min { get; }

        public uint Value { get; }
    }

    #endregion

    #region 浮点参数

    /// <summary>
    /// 采集速度
    /// </summary>
    public class AcquisitionFrameRate : FloatParam
    {
        public AcquisitionFrameRate(float max, float min, float value) : base(max, min, value) { }
    }

    /// <summary>
    /// 曝光时间
    /// </summary>
    public class ExposureTime : FloatParam
    {
        public ExposureTime(float max, float min, float value) : base(max, min, value) { }
    }

    /// <summary>
    /// 增益
    /// </summary>
    public class Gain : FloatParam
    {
        public Gain(float max, float min, float value) : base(max, min, value) { }
    }

    /// <summary>
    /// 偏移量
    /// </summary>
    public class DigitalShift : FloatParam
    {
        public DigitalShift(float max, float min, float value) : base(max, min, value) { }
    }

    #endregion

    #region 选项参数

    /// <summary>
    /// 样本合并
    /// </summary>
    public class SampleBinning : ListParam<EnumBinning>
    {
        /// <summary>
        /// Items and Value are EnumBinning, so their integer casts are pixel counts of 1, 2 or 4.
        /// </summary>
        public SampleBinning(List<EnumBinning> items, EnumBinning value) : base(items, value) { }
    }

    /// <summary>
    /// 波段合并
    /// </summary>
    public class BandBinning : ListParam<EnumBinning>
    {
        public BandBinning(List<EnumBinning> items, EnumBinning value) : base(items, value) { }
    }

    /// <summary>
    /// 像素格式
    /// </summary>
    public class PixelFormat : ListParam<EnumPixelFormat>
    {
        public PixelFormat(List<EnumPixelFormat> items, EnumPixelFormat value) : base(items, value) { }
    }

    /// <summary>
    /// 触发模式
    /// </summary>
    public class TriggerMode : ListParam<EnumTriggerMode>
    {
        public TriggerMode(List<EnumTriggerMode> items, EnumTriggerMode value) : base(items, value) { }
    }

    /// <summary>
    /// 触发方式
    /// </summary>
    public class TriggerActivation : ListParam<EnumTriggerActivation>
    {
        public TriggerActivation(List<EnumTriggerActivation> items, EnumTriggerActivation value) : base(items, value) { }
    }

    /// <summary>
    /// 曝光模式
    /// </summary>
    public class ExposureMode : ListParam<EnumExposureMode>
    {
        public ExposureMode(List<EnumExposureMode> items, EnumExposureMode value) : base(items, value) { }
    }

    /// <summary>
    /// 样本正反向
    /// </summary>
    public class SampleDirection : ListParam<EnumDirection>
    {
        public SampleDirection(List<EnumDirection> items, EnumDirection value) : base(items, value) { }
    }

    /// <summary>
    /// 波段正反向
    /// </summary>
    public class BandDirection : ListParam<EnumDirection>
    {
        public BandDirection(List<EnumDirection> items, EnumDirection value) : base(items, value) { }
    }

    #endregion

    #region 尺寸与背景场

    /// <summary>
    /// 波段数
    /// </summary>
    public class Bands : SizeParam
    {
        /// <summary>
        /// The example prints Value and Max of this object for the current band count.
        /// </summary>
        public Bands(uint inc, uint max, uint min, uint value) : base(inc, max, min, value) { }
    }

    /// <summary>
    /// 样本数
    /// </summary>
    public class Samples : SizeParam
    {
        public Samples(uint inc, uint max, uint min, uint value) : base(inc, max, min, value) { }
    }

    /// <summary>
    /// 整数参数：上限、下限、步长、当前值
    /// </summary>
    public class Integer : IBaseParam
    {
        /// <summary>
        /// The step comes third here but first in SizeParam, and the values are signed ints rather
        /// than uints; with literal arguments, a call written in the other class's order still
        /// compiles.
        /// </summary>
        public Integer(int max, int min, int inc, int value)
        {
            Max = max;
            Min = min;
            Inc = inc;
            Value = value;
        }

        public int Max { get; }

        public int Min { get; }

        public int Inc { get; }

        public int Value { get; }
    }

    /// <summary>
    /// 背景场区域
    /// </summary>
    public class BandZone : IBaseParam
    {
        /// <summary>
        /// Offset and Size each carry their own limits and step as Integer values, alongside the
        /// current setting.
        /// </summary>
        public BandZone(int index, bool isOpen, Integer offset, Integer size)
        {
            Index = index;
            IsOpen = isOpen;
            Offset = offset;
            Size = size;
        }

        public int Index { get; }

        public bool IsOpen { get; }

        public Integer Offset { get; }

        public Integer Size { get; }
    }

    /// <summary>
    /// 背景场
    /// </summary>
    public class BandROI : IBaseParam
    {
        /// <summary>
        /// The zone list is kept by reference, like the items of ListParam.
        /// </summary>
        public BandROI(List<BandZone> bandZones)
        {
            BandZones = bandZones;
        }

        public List<BandZone> BandZones { get; }
    }

    #endregion
}
