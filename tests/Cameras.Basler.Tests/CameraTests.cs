/*
 * xUnit tests that drive BaslerCamera against the emulated device listed in the PYLON_STUB_DEVICES
 * environment variable, checking window adjustment, frame contents, trigger handling, parameter
 * setters and their announcements. Each test opens the camera through the Open helper, which wires
 * GrabedData into a blocking queue and ParamChanged into a list. Frames are then pulled with a
 * timeout, and announcements are compared as exact sequences. Dispose closes whatever Open left in
 * the camera field. Clearing the environment variable later makes the device vanish for tests that
 * need a missing or unplugged camera.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Basler.Pylon;
using Xunit;

namespace Cameras.Basler.Tests
{
    /// <summary>
    /// Each test opens one emulated camera (528 columns x 256 rows, each pixel showing its sensor
    /// row) through BaslerEnumerate and BaslerCamera, and closes it at the end.
    /// </summary>
    public class CameraTests : IDisposable
    {
        /// <summary>
        /// Set only by Open; stays null in tests that build their own BaslerCamera, so Dispose
        /// skips them.
        /// </summary>
        private BaslerCamera camera;

        /// <summary>
        /// Filled by the grab callback and drained by NextFrame on the test thread; the blocking
        /// queue lets the test wait for frames arriving from elsewhere.
        /// </summary>
        private readonly BlockingCollection<GrabData> frames = new BlockingCollection<GrabData>();

        /// <summary>
        /// One entry per ParamChanged raise, holding every parameter type announced together; tests
        /// that compare it exactly expect OpenCamera itself to add nothing.
        /// </summary>
        private readonly List<EnumParamType[]> changes = new List<EnumParamType[]>();

        private BaslerCamera Open(FigSpecInf inf)
        {
            // Set before enumerating, so GetCameras finds exactly the one device Single demands.
            Environment.SetEnvironmentVariable("PYLON_STUB_DEVICES", "Basler,40000001,0x0320");
            camera = new BaslerCamera(new BaslerEnumerate().GetCameras().Single(), inf);
            // Handlers are attached before OpenCamera so nothing raised from then on is missed.
            camera.GrabedData += frames.Add;
            camera.ParamChanged += changes.Add;
            camera.OpenCamera();
            return camera;
        }

        private BaslerCamera Open()
        {
            // The default window covers all 256 rows, which is why untouched tests receive
            // 256-band frames.
            return Open(new FigSpecInf());
        }

        private GrabData NextFrame()
        {
            // Fails the test after five seconds instead of blocking forever when grabbing stalls.
            Assert.True(frames.TryTake(out var frame, TimeSpan.FromSeconds(5)), "no frame arrived");
            return frame;
        }

        /// <summary>
        /// Returns the first sample of a band row, read little-endian for 16-bit storage. For band
        /// 19 at 528 samples in 12-bit, at = 19 × 528 × 2 = 20064, and the value is Values[20064] |
        /// Values[20065] &lt;&lt; 8. The shift binds tighter than |.
        /// </summary>
        private static int FirstPixel(GrabData frame, int band)
        {
            int size = frame.PixelFormat == EnumPixelFormat.Format_8 ? 1 : 2;
            int at = band * (int)frame.Samples * size;
            return size == 1 ? frame.Values[at] : frame.Values[at] | frame.Values[at + 1] << 8;
        }

        private string Node(string name)
        {
            // Reads the raw node text from the underlying device, bypassing BaslerCamera's enum
            // mapping, so a test sees what was actually written.
            return camera.basler.Parameters[new EnumName(name)].GetValue();
        }

        public void Dispose()
        {
            // CloseCamera runs here even after tests that already closed the camera themselves.
            camera?.CloseCamera();
        }

        [Fact]
        public void OpenAppliesTheEvenBandWindowAndCloseReleasesIt()
        {
            var inf = new FigSpecInf { Binning = EnumBinning.二像素, BandStart = 19, BandNumber = 51 };
            Open(inf);
            // Open writes the adjusted window back into the FigSpecInf passed to it, rounding 19
            // and 51 down to the even values 18 and 50.
            Assert.Equal((18, 50), (inf.BandStart, inf.BandNumber));
            Assert.True(camera.IsOpen);
            // OffsetY 36 is band 18 at two rows per band. GetBands then reports 100, twice the
            // adjusted count of 50.
            Assert.Equal(36, camera.basler.Parameters[PLCamera.OffsetY].GetValue());
            Assert.Equal((100u, 100u), (camera.GetBands().Value, camera.GetBands().Max));
            Assert.Equal(528u, camera.GetSamples().Value);
            var zones = camera.GetBandROI().BandZones;
            Assert.Equal(4, zones.Count);
            Assert.All(zones, zone => Assert.False(zone.IsOpen));
            Assert.All(zones, zone => Assert.Equal(100, zone.Size.Value));
            camera.CloseCamera();
            Assert.False(camera.IsOpen);
            // Closing also drops the device object, not just the IsOpen flag.
            Assert.Null(camera.basler);
        }

        [Fact]
        public void OpenFailsWithOpenFailedOnceTheCameraIsGone()
        {
            Environment.SetEnvironmentVariable("PYLON_STUB_DEVICES", "Basler,40000001,0x0320");
            var gone = new BaslerCamera(new BaslerEnumerate().GetCameras().Single(), new FigSpecInf());
            // Emptying the list after construction leaves a handle whose device can no longer be
            // opened.
            Environment.SetEnvironmentVariable("PYLON_STUB_DEVICES", "");
            var ex = Assert.ThrowsAny<Exception>(() => gone.OpenCamera());
            Assert.Equal(ResultErrorMessage.Invoke(EnumResultErrorCode.OpenCameraFailed), ex.Message);
            Assert.False(gone.IsOpen);
            // A failed open leaves no half-open state behind.
            Assert.Null(gone.basler);
        }

        [Fact]
        public void GrabDeliversTheWindowRowsIn8And12Bit()
        {
            Open(new FigSpecInf { BandStart = 40, BandNumber = 20 });
            camera.StartGrab();
            Assert.True(camera.IsGrab);
            var frame = NextFrame();
            Assert.Equal((528u, 20u, EnumPixelFormat.Format_8), (frame.Samples, frame.Bands, frame.PixelFormat));
            Assert.Equal(528 * 20, frame.Values.Length);
            // Since each pixel shows its sensor row, band b of a window starting at row 40 must
            // begin with 40 + b.
            Assert.Equal(Enumerable.Range(40, 20), Enumerable.Range(0, 20).Select(band => FirstPixel(frame, band)));

            camera.SetPixelFormat(EnumPixelFormat.Format_12);
            // Frames queued before the switch can still be 8-bit, so they are skipped until a
            // 12-bit one arrives.
            do
            {
                frame = NextFrame();
            }
            while (frame.PixelFormat != EnumPixelFormat.Format_12);
            Assert.Equal(528 * 20 * 2, frame.Values.Length);
            // Band 19 is row 59; the row value survives the change to two bytes per sample.
            Assert.Equal(59, FirstPixel(frame, 19));
            camera.StopGrab();
            Assert.False(camera.IsGrab);
        }

        [Fact]
        public void FixedBandListKeepsTheBandsNearestTheFixedWavesInTheirOrder()
        {
            // Binning 4 pins rows 40..119 to 20 bands from row 10; band r has the mean of
            // 400 + 4 * (10 + r) .. + 3, so 500 nm is nearest band 15 and 450 nm band 2.
            Open(new FigSpecInf
            {
                BandStart = 40,
                BandNumber = 80,
                Wavelengths = Enumerable.Range(0, 256).Select(row => 400.0 + row).ToArray(),
                FixedWaves = new[] { 500.0, 450.0 },
            });
            // The four-pixel binning comes from the camera, not from the FigSpecInf, which names
            // no binning.
            Assert.Equal(EnumBinning.四像素, camera.GetBandBinning().Value);
            Assert.Equal(2u, camera.GetBands().Value);
            camera.StartGrab();
            // The indexes follow FixedWaves order (500 then 450), not ascending band order.
            Assert.Equal(new[] { 15, 2 }, camera.FixedWaveIndexs);
            var frame = NextFrame();
            Assert.Equal(2u, frame.Bands);
            Assert.Equal(528 * 2, frame.Values.Length);
            // Pixel values are binned rows, so bands 15 and 2 read 10 + 15 and 10 + 2.
            Assert.Equal(new[] { 25, 12 }, new[] { FirstPixel(frame, 0), FirstPixel(frame, 1) });
        }

        [Fact]
        public void SoftwareTriggerDeliversOneFrame()
        {
            Open();
            Assert.True(camera.SetTriggerMode(EnumTriggerMode.Software));
            Assert.Equal(EnumTriggerMode.Software, camera.GetTriggerMode().Value);
            Assert.True(camera.SetTriggerActivation(EnumTriggerActivation.FallingEdge));
            Assert.Equal(EnumTriggerActivation.FallingEdge, camera.GetTriggerActivation().Value);
            camera.StartGrab();
            Assert.True(camera.SoftwareTrigger());
            // One trigger yields one full 256-band frame.
            Assert.Equal(256u, NextFrame().Bands);
            // No second frame within 200 ms shows frames arrive only on trigger.
            Assert.False(frames.TryTake(out _, TimeSpan.FromMilliseconds(200)));
            Assert.True(camera.SetTriggerMode(EnumTriggerMode.Off));
            Assert.Equal(EnumTriggerMode.Off, camera.GetTriggerMode().Value);
            // With trigger off, frames flow again without a trigger.
            NextFrame();
        }

        [Fact]
        public void Line2IsTheCamerasLine3BothWays()
        {
            Open();
            camera.SetTriggerMode(EnumTriggerMode.Line2);
            // Line2 is written as TriggerMode On with source Line3, and Line3 reads back as Line2.
            Assert.Equal(("On", "Line3"), (Node("TriggerMode"), Node("TriggerSource")));
            Assert.Equal(EnumTriggerMode.Line2, camera.GetTriggerMode().Value);
            camera.SetTriggerMode(EnumTriggerMode.Line1);
            Assert.Equal("Line1", Node("TriggerSource"));
            Assert.Equal(EnumTriggerMode.Line1, camera.GetTriggerMode().Value);
        }

        [Fact]
        public void ExposureAndFrameRateAreSetAndAnnounced()
        {
            Open();
            Assert.True(camera.SetExposureTime(20000));
            Assert.Equal((20000f, 1e6f, 20f), (camera.GetExposureTime().Value, camera.GetExposureTime().Max, camera.GetExposureTime().Min));
            Assert.True(camera.SetAcquisitionFrameRate(30));
            Assert.Equal(30f, camera.GetAcquisitionFrameRate().Value, 3);
            // Setting exposure announces the frame rate along with it. Setting the frame rate
            // announces only itself. Each set is one entry.
            Assert.Equal(new[] { new[] { EnumParamType.ExposureTime, EnumParamType.AcquisitionFrameRate }, new[] { EnumParamType.AcquisitionFrameRate } }, changes);
        }

        [Fact]
        public void ReportedFrameRateIsCappedByWhatTheExposureAllows()
        {
            Open();
            camera.SetExposureTime(20000);
            camera.SetAcquisitionFrameRate(200);
            var rate = camera.GetAcquisitionFrameRate();
            // At 20000 µs per exposure, at most 1 s / 20000 µs = 50 frames per second fit, so the
            // requested 200 is reported as 50, both as value and max.
            Assert.Equal((50f, 50f), (rate.Value, rate.Max));
        }

        [Fact]
        public void NoParamChangedWhileSyncParamChangedIsOff()
        {
            Open();
            camera.SyncParamChanged = false;
            Assert.True(camera.SetGain(3));
            Assert.True(camera.SetExposureTime(5000));
            // Both setters still succeed; only the announcements are suppressed.
            Assert.Empty(changes);
        }

        [Fact]
        public void GainDigitalShiftAndExposureModeAreSetAndAnnounced()
        {
            Open();
            Assert.True(camera.SetGain(6));
            Assert.Equal((6f, 24f, 0f), (camera.GetGain().Value, camera.GetGain().Max, camera.GetGain().Min));
            Assert.True(camera.SetDigitalShift(2));
            Assert.Equal(2f, camera.GetDigitalShift().Value);
            Assert.True(camera.SetExposureMode(EnumExposureMode.Continuous));
            Assert.Equal("Continuous", Node("ExposureAuto"));
            var mode = camera.GetExposureMode();
            Assert.Equal(new[] { EnumExposureMode.Off, EnumExposureMode.Once, EnumExposureMode.Continuous }, mode.Items);
            Assert.Equal(EnumExposureMode.Continuous, mode.Value);
            // Each of these setters raises exactly one announcement holding one type, in call
            // order.
            Assert.Equal(new[] { EnumParamType.Gain, EnumParamType.DigitalShift, EnumParamType.ExposureMode }, changes.Select(types => types.Single()));
        }

        [Fact]
        public void PixelFormatTakesOnly8And12Bit()
        {
            Open();
            Assert.True(camera.SetPixelFormat(EnumPixelFormat.Format_12));
            Assert.Equal(EnumPixelFormat.Format_12, camera.GetPixelFormat().Value);
            Assert.False(camera.SetPixelFormat(EnumPixelFormat.Format_10));
            Assert.Equal(EnumPixelFormat.Format_12, camera.GetPixelFormat().Value);
            // The rejected Format_10 leaves the value unchanged and announces nothing. Only the
            // 12-bit change shows up, together with the frame rate.
            Assert.Equal(new[] { new[] { EnumParamType.PixelFormat, EnumParamType.AcquisitionFrameRate } }, changes);
        }

        [Fact]
        public void DirectionsAreSetAndBandDirectionAlsoAnnouncesTheROI()
        {
            Open();
            Assert.True(camera.SetSampleDirection(EnumDirection.Reverse));
            Assert.Equal(EnumDirection.Reverse, camera.GetSampleDirection().Value);
            Assert.True(camera.SetBandDirection(EnumDirection.Reverse));
            Assert.Equal(EnumDirection.Reverse, camera.GetBandDirection().Value);
            // Changing band direction announces BandROI before BandDirection, in one entry.
            Assert.Equal(new[] { new[] { EnumParamType.SampleDirection }, new[] { EnumParamType.BandROI, EnumParamType.BandDirection } }, changes);
        }

        [Fact]
        public void BinningReadoutsFollowTheCamera()
        {
            Open();
            Assert.Equal(EnumBinning.一像素, camera.GetSampleBinning().Value);
            // Writing the node directly, past BaslerCamera, shows the getters read from the device
            // rather than from cached values.
            camera.basler.Parameters[PLCamera.BinningVertical].TrySetValue(2);
            Assert.Equal(EnumBinning.二像素, camera.GetBandBinning().Value);
            Assert.Equal(128u, camera.GetBands().Max);
        }

        [Fact]
        public void UnpluggingWhileGrabbingRaisesConnectionLost()
        {
            Open();
            var lost = new System.Threading.ManualResetEventSlim();
            camera.ConnectionLost += lost.Set;
            camera.StartGrab();
            Environment.SetEnvironmentVariable("PYLON_STUB_DEVICES", "");
            // The event comes from outside the test thread, so the test waits on the reset event
            // with a five-second limit.
            Assert.True(lost.Wait(TimeSpan.FromSeconds(5)));
        }
    }
}
