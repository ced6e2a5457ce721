// Stand-in for the camera maker's .NET SDK (Basler.Pylon), not the maker's code: the emulated
// camera's node map. TrySetValue writes and returns true only when the node exists and the value is
// allowed; reading a node the camera lacks throws.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Basler.Pylon
{
    #region 节点名

    /// <summary>
    /// 节点名
    /// </summary>
    public abstract class NodeName
    {
        protected NodeName(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class BooleanName : NodeName
    {
        public BooleanName(string name) : base(name) { }
    }

    public class EnumName : NodeName
    {
        public EnumName(string name) : base(name) { }
    }

    public class FloatName : NodeName
    {
        public FloatName(string name) : base(name) { }
    }

    public class IntegerName : NodeName
    {
        public IntegerName(string name) : base(name) { }
    }

    public class StringName : NodeName
    {
        public StringName(string name) : base(name) { }
    }

    /// <summary>
    /// 驱动按名使用的节点
    /// </summary>
    public static class PLCamera
    {
        public static readonly BooleanName AcquisitionFrameRateEnable = new BooleanName("AcquisitionFrameRateEnable");
        public static readonly EnumName ExposureAuto = new EnumName("ExposureAuto");
        public static readonly EnumName GainAuto = new EnumName("GainAuto");
        public static readonly AcquisitionModeName AcquisitionMode = new AcquisitionModeName();
        public static readonly IntegerName BinningVertical = new IntegerName("BinningVertical");
        public static readonly IntegerName HeightMax = new IntegerName("HeightMax");
        public static readonly IntegerName Height = new IntegerName("Height");
        public static readonly IntegerName OffsetY = new IntegerName("OffsetY");
        public static readonly IntegerName WidthMax = new IntegerName("WidthMax");
        public static readonly IntegerName Width = new IntegerName("Width");
        public static readonly IntegerName OffsetX = new IntegerName("OffsetX");

        public class AcquisitionModeName : EnumName
        {
            public AcquisitionModeName() : base("AcquisitionMode") { }

            public readonly string Continuous = "Continuous";
        }
    }

    #endregion

    #region 参数

    /// <summary>
    /// 一个节点的读写
    /// </summary>
    public class Parameter<T>
    {
        protected readonly ParameterCollection nodes;

        protected readonly string name;

        internal Parameter(ParameterCollection nodes, string name)
        {
            this.nodes = nodes;
            this.name = name;
        }

        public T GetValue()
        {
            return (T)nodes.Read(name);
        }

        public bool TrySetValue(T value)
        {
            return nodes.Write(name, value);
        }
    }

    public class EnumParameter : Parameter<string>
    {
        internal EnumParameter(ParameterCollection nodes, string name) : base(nodes, name) { }

        public void SetValue(string value)
        {
            if (!TrySetValue(value))
            {
                throw new ArgumentException($"{value} is not a value of {name}.");
            }
        }

        public IEnumerable<string> GetAllValues()
        {
            // Returns a fixed table shared by every camera in this stub, while pylon reads the
            // entries from the connected device.
            return ParameterCollection.Entries[name];
        }
    }

    public class FloatParameter : Parameter<double>
    {
        internal FloatParameter(ParameterCollection nodes, string name) : base(nodes, name) { }

        public double GetMinimum()
        {
            return nodes.Range(name).Min;
        }

        public double GetMaximum()
        {
            return nodes.Range(name).Max;
        }
    }

    public class IntegerParameter : Parameter<long>
    {
        internal IntegerParameter(ParameterCollection nodes, string name) : base(nodes, name) { }

        public long GetMinimum()
        {
            return (long)nodes.Range(name).Min;
        }

        public long GetMaximum()
        {
            return (long)nodes.Range(name).Max;
        }

        public long GetIncrement()
        {
            return (long)nodes.Range(name).Inc;
        }
    }

    #endregion

    #region 节点表

    /// <summary>
    /// 节点表：ROIZone 的模式、大小与偏移按所选区域分别保存
    /// </summary>
    public class ParameterCollection
    {
        private const long SensorWidth = 528;

        private const long SensorHeight = 256;

        internal static readonly Dictionary<string, string[]> Entries = new Dictionary<string, string[]>
        {
            ["ExposureAuto"] = new[] { "Off", "Once", "Continuous" },
            ["GainAuto"] = new[] { "Off", "Once", "Continuous" },
            ["PixelFormat"] = new[] { "Mono8", "Mono12" },
            ["TriggerMode"] = new[] { "Off", "On" },
            ["TriggerSource"] = new[] { "Software", "Line1", "Line3" },
            ["TriggerActivation"] = new[] { "RisingEdge", "FallingEdge" },
            ["ROIZoneSelector"] = new[] { "Zone0", "Zone1", "Zone2", "Zone3" },
            ["ROIZoneMode"] = new[] { "Off", "On" },
            ["AcquisitionMode"] = new[] { "SingleFrame", "Continuous" },
        };

        private readonly Dictionary<string, object> values = new Dictionary<string, object>
        {
            ["AcquisitionFrameRateEnable"] = false,
            ["ReverseX"] = false,
            ["ReverseY"] = false,
            ["AcquisitionFrameRate"] = 100.0,
            ["ExposureTime"] = 10000.0,
            ["Gain"] = 0.0,
            ["DigitalShift"] = 0.0,
            ["BinningHorizontal"] = 1L,
            ["BinningVertical"] = 1L,
            ["Width"] = SensorWidth,
            ["Height"] = SensorHeight,
            ["OffsetX"] = 0L,
            ["OffsetY"] = 0L,
            ["ROIZoneSize"] = 1L,
            ["ROIZoneOffset"] = 0L,
        };

        public Parameter<bool> this[BooleanName name] => new Parameter<bool>(this, name.Name);

        public EnumParameter this[EnumName name] => new EnumParameter(this, name.Name);

        public FloatParameter this[FloatName name] => new FloatParameter(this, name.Name);

        public IntegerParameter this[IntegerName name] => new IntegerParameter(this, name.Name);

        public Parameter<string> this[StringName name] => new Parameter<string>(this, name.Name);

        internal long Int(string name)
        {
            return (long)Read(name);
        }

        internal object Read(string name)
        {
            lock (values)
            {
                switch (name)
                {
                    case "SensorWidth":
                        return SensorWidth;
                    case "WidthMax":
                        return SensorWidth / Int("BinningHorizontal");
                    case "HeightMax":
                        return SensorHeight / Int("BinningVertical");
                    case "ResultingFrameRate":
                        // What the exposure allows, capped by the set rate while the limiter is on.
                        var rate = 1e6 / (double)Read("ExposureTime");
                        return (bool)Read("AcquisitionFrameRateEnable") ? Math.Min(rate, (double)Read("AcquisitionFrameRate")) : rate;
                }
                if (values.TryGetValue(Key(name), out var value) || values.TryGetValue(name, out value))
                {
                    return value;
                }
                if (Entries.TryGetValue(name, out var entries))
                {
                    return entries[0];
                }
                throw new InvalidOperationException($"The camera has no node {name}.");
            }
        }

        internal bool Write(string name, object value)
        {
            lock (values)
            {
                bool writable = values.ContainsKey(name) || Entries.ContainsKey(name);
                if (!writable || value == null || Read(name).GetType() != value.GetType() || !Allowed(name, value))
                {
                    return false;
                }
                values[Key(name)] = value;
                // A new binning shrinks the maxima: the image is kept inside them.
                values["Width"] = Math.Min(Int("Width"), Int("WidthMax"));
                values["OffsetX"] = Math.Min(Int("OffsetX"), Int("WidthMax") - Int("Width"));
                values["Height"] = Math.Min(Int("Height"), Int("HeightMax"));
                values["OffsetY"] = Math.Min(Int("OffsetY"), Int("HeightMax") - Int("Height"));
                return true;
            }
        }

        /// <summary>
        /// 数值节点的下限、上限与步长（浮点为 0），随当前图像区域变化
        /// </summary>
        internal (double Min, double Max, double Inc) Range(string name)
        {
            switch (name)
            {
                case "BinningHorizontal":
                case "BinningVertical":
                    return (1, 4, 1);
                case "Width":
                    return (16, Int("WidthMax") - Int("OffsetX"), 1);
                case "OffsetX":
                    return (0, Int("WidthMax") - Int("Width"), 1);
                case "Height":
                    return (1, Int("HeightMax") - Int("OffsetY"), 1);
                case "OffsetY":
                    return (0, Int("HeightMax") - Int("Height"), 1);
                case "ROIZoneSize":
                    return (1, Int("HeightMax") - Int("ROIZoneOffset"), 1);
                case "ROIZoneOffset":
                    return (0, Int("HeightMax") - Int("ROIZoneSize"), 1);
                case "ExposureTime":
                    // Fixed limits in this stub, while pylon's GetMinimum and GetMaximum report
                    // what the connected camera gives.
                    return (20, 1e6, 0);
                case "AcquisitionFrameRate":
                    return (0.1, 1000, 0);
                case "Gain":
                    return (0, 24, 0);
                case "DigitalShift":
                    return (0, 4, 0);
                // A number node outside this switch gets its current value as both limits in this
                // stub, unlike pylon, which reports the device's range.
                default:
                    var value = Convert.ToDouble(Read(name));
                    return (value, value, 1);
            }
        }

        private bool Allowed(string name, object value)
        {
            if (Entries.TryGetValue(name, out var entries))
            {
                return entries.Contains((string)value);
            }
            if (value is bool)
            {
                return true;
            }
            var range = Range(name);
            var number = Convert.ToDouble(value);
            return number >= range.Min && number <= range.Max && (range.Inc == 0 || (number - range.Min) % range.Inc == 0);
        }

        private string Key(string name)
        {
            return name.StartsWith("ROIZone") && name != "ROIZoneSelector" ? name + Read("ROIZoneSelector") : name;
        }
    }

    #endregion
}
