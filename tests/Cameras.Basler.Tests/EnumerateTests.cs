/*
 * Checks that BaslerEnumerate turns the PYLON_STUB_DEVICES entries into camera infos, and that a
 * malformed entry surfaces as the enumeration error. Each test sets the variable first because the
 * list is read again at each Enumerate.
 */
using System;
using System.Linq;
using Xunit;

// The tests set PYLON_STUB_DEVICES, which the stand-in reads: they share one process, one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cameras.Basler.Tests
{
    public class EnumerateTests
    {
        [Fact]
        public void ListsOnlyBaslerCamerasWithSerialAndConnection()
        {
            // Three Basler entries and one Acme entry, which the test expects dropped; the last
            // Basler entry has no port field.
            Environment.SetEnvironmentVariable("PYLON_STUB_DEVICES", "Basler,40000001,0x0320;Basler,40000002,0x0210;Acme,7,0x0320;Basler,40000003");
            var cameras = new BaslerEnumerate().GetCameras();
            // 40000003 is a network camera: it has no USB port version.
            Assert.Equal(new[] { "40000001", "40000002", "40000003" }, cameras.Select(c => c.SensorSN));
            Assert.Equal(new[] { EnumConnectionMethod.USB3Lin, EnumConnectionMethod.USB2Win, EnumConnectionMethod.USB2Win }, cameras.Select(c => c.ConnectionMethod));
            Assert.All(cameras, c => Assert.Equal(EnumSensorType.MatrixCamera, c.SensorType));
        }

        [Fact]
        public void PortVersionThatIsNotHexThrowsEnumerateFailed()
        {
            Environment.SetEnvironmentVariable("PYLON_STUB_DEVICES", "Basler,40000001,usb3");
            // The port field usb3 is not hex, so GetCameras is expected to throw with the
            // CameraEnumeratorFailed text.
            var ex = Assert.ThrowsAny<Exception>(() => new BaslerEnumerate().GetCameras());
            Assert.Equal(ResultErrorMessage.Invoke(EnumResultErrorCode.CameraEnumeratorFailed), ex.Message);
        }
    }
}
