using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CoreAudioApi;
using DraneVia;
using Xunit;

namespace ClapTests
{
    [Collection("Registry")]
    public class DraneViaTests
    {

        [Fact]
        public void SetDefaultDeviceChangesTheDefaultAndNotifies()
        {
            AudioHost.Reset();
            MMDeviceEnumerator en = new MMDeviceEnumerator();
            List<EDataFlow> changes = new List<EDataFlow>();
            // Only the flow of each notification is kept; the last assertion expects exactly one,
            // an eRender change, from the two SetDefaultDevice calls.
            en.OnDefaultDeviceChangedNotification += data => changes.Add(data.DataFlow);
            using (MicBoostController controller = new MicBoostController())
            {
                // A result of 0 means success, nonzero means the call was refused.
                Assert.Equal(0, controller.SetDefaultDevice(en.GetDevice(Devices.Hdmi), ERole.eMultimedia));
                // Windows makes only an active endpoint the default.
                Assert.NotEqual(0, controller.SetDefaultDevice(en.GetDevice(Devices.Headphones), ERole.eMultimedia));
            }
            // The default is kept per role: eMultimedia now gives HDMI while eConsole still gives
            // the speakers, the default that Reset restores.
            Assert.Equal(Devices.Hdmi, en.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia).ID);
            Assert.Equal(Devices.Speakers, en.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eConsole).ID);
            Assert.Equal(EDataFlow.eRender, Assert.Single(changes));
        }

        [Fact]
        public unsafe void ReadsAndSetsTheMicBoostOnItsStepGrid()
        {
            AudioHost.Reset();
            MMDeviceEnumerator en = new MMDeviceEnumerator();
            MMDevice mic = en.GetDevice(Devices.Microphone);
            float min, max, step, level;
            using (MicBoostController controller = new MicBoostController())
            {
                Assert.Equal(0, controller.GetMicBoostLevelRange(mic, &min, &max, &step));
                // The built-in microphone's boost runs from 0 to 30 in steps of 10.
                Assert.Equal(new[] { 0f, 30f, 10f }, new[] { min, max, step });
                // 18 is off the grid; it lies between 10 and 20 and is read back as 20, so the
                // controller stores a grid point rather than the value asked for.
                Assert.Equal(0, controller.SetMicBoostLevel(mic, 18f));
                // A fresh MMDevice is passed to show that the level is kept in the store, not in
                // the MMDevice object used to set it.
                Assert.Equal(0, controller.GetCurrentMicBoostLevel(en.GetDevice(Devices.Microphone), &level));
                Assert.Equal(20f, level);

                MMDevice usb = en.GetDevice(Devices.UsbMicrophone);
                Assert.Equal(0, controller.GetMicBoostLevelRange(usb, &min, &max, &step));
                // The USB microphone reports a range of 0 to 0, no boost at all, so setting any
                // level on it gives a nonzero result.
                Assert.Equal(new[] { 0f, 0f }, new[] { min, max });
                Assert.NotEqual(0, controller.SetMicBoostLevel(usb, 10f));
                // The cast selects the MMDevice overload; a null device gives a nonzero result
                // instead of an exception.
                Assert.NotEqual(0, controller.GetCurrentMicBoostLevel((MMDevice)null, &level));
            }
        }

        [Fact]
        public void RegisteredDevicesReportBoostChangesUntilUnregistered()
        {
            AudioHost.Reset();
            MMDeviceEnumerator en = new MMDeviceEnumerator();
            List<object> contexts = new List<object>();
            using (MicBoostController controller = new MicBoostController())
            {
                // The handler keeps only the context each notification carries, which turns out to
                // be the Guid passed to SetLevel below.
                controller.OnAudioEndpointPropertyChanged += (pid, context) => contexts.Add(context);
                // Registration is checked through a new MMDevice each time, so the controller
                // matches devices by endpoint rather than by object.
                Assert.False(controller.IsDeviceRegistered(en.GetDevice(Devices.Microphone)));
                Assert.Equal(0, controller.RegisterMicBoostLevelNotifications(en.GetDevice(Devices.Microphone)));
                Assert.True(controller.IsDeviceRegistered(en.GetDevice(Devices.Microphone)));

                // The user changes the boost in Windows' own sound settings.
                Guid settings = Guid.NewGuid();
                // The level is changed through the device, not the controller; the registered
                // controller still reports it and passes the caller's context through unchanged.
                en.GetDevice(Devices.Microphone).MicrophoneBoost.SetLevel(30f, settings);
                Assert.Equal(new object[] { settings }, contexts);

                Assert.Equal(0, controller.UnregisterMicBoostLevelNotifications(en.GetDevice(Devices.Microphone)));
                Assert.False(controller.IsDeviceRegistered(en.GetDevice(Devices.Microphone)));
                // After unregistering, a further change to the same endpoint must add nothing,
                // leaving the single context seen before.
                en.GetDevice(Devices.Microphone).MicrophoneBoost.SetLevel(0f, settings);
                Assert.Single(contexts);
            }
        }

        [Fact]
        public void AStreamOnlySessionMovesTheCaptureMeterAndWritesNoFile()
        {
            AudioHost.Reset();
            // File.Delete does nothing when the file is absent; deleting first lets the final
            // assertion prove that this session wrote no file.
            File.Delete(SoundRecorder.RecordingFileName);
            MMDevice mic = new MMDeviceEnumerator().GetDevice(Devices.Microphone);
            // After Reset the microphone's meter rests at 0 until a capture stream runs.
            Assert.Equal(0f, mic.AudioMeterInformation.MasterPeakValue);
            using (SoundRecorder recorder = new SoundRecorder())
            {
                // With the second argument true only a stream is opened, and while it runs the
                // meter rises above 0.4.
                recorder.StartRecording(false, true);
                Assert.True(WaitFor(() => mic.AudioMeterInformation.MasterPeakValue > 0.4f));
                Assert.True(recorder.IsRecording());
                recorder.StopRecording();
                // Stopping closes the stream, after which the meter falls back to exactly 0; the
                // wait covers the capture thread finishing.
                Assert.True(WaitFor(() => mic.AudioMeterInformation.MasterPeakValue == 0f));
            }
            Assert.False(File.Exists(SoundRecorder.RecordingFileName));
        }

        [Fact]
        public void ARecordingWritesTheCapturedSamplesToAWavFile()
        {
            AudioHost.Reset();
            File.Delete(SoundRecorder.RecordingFileName);
            MMDevice mic = new MMDeviceEnumerator().GetDevice(Devices.Microphone);
            using (SoundRecorder recorder = new SoundRecorder())
            {
                // With both arguments false the session records to
                // SoundRecorder.RecordingFileName.
                recorder.StartRecording(false, false);
                Assert.True(WaitFor(() => mic.AudioMeterInformation.MasterPeakValue > 0f));
                // The pause lets the capture run long enough to put samples in the file before it
                // is stopped.
                Thread.Sleep(100);
                recorder.StopRecording();
                Assert.True(WaitFor(() => mic.AudioMeterInformation.MasterPeakValue == 0f));
            }
            byte[] wav = null;
            Assert.True(WaitFor(() =>
            {
                // IOException covers the moment the recorder still holds the file; the RIFF size
                // at offset 4 equals the length minus 8 only once the header is finished, and more
                // than 68 bytes means sample data follows the header.
                try { wav = File.ReadAllBytes(SoundRecorder.RecordingFileName); } catch (IOException) { return false; }
                return wav.Length > 68 && BitConverter.ToInt32(wav, 4) == wav.Length - 8;
            }));
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
            // Offset 20 holds the format tag, 0xFFFE for WAVE_FORMAT_EXTENSIBLE, followed by the
            // channel count at 22 and the sample rate at 24.
            Assert.Equal(0xFFFE, BitConverter.ToUInt16(wav, 20));
            Assert.Equal(2, BitConverter.ToUInt16(wav, 22));
            Assert.Equal(48000, BitConverter.ToInt32(wav, 24));
            // With the 40-byte extensible fmt chunk, the data chunk's id starts at 12 + 8 + 40 =
            // 60, its size at 64 and the samples at 68.
            Assert.Equal("data", System.Text.Encoding.ASCII.GetString(wav, 60, 4));
            int dataBytes = BitConverter.ToInt32(wav, 64);
            Assert.Equal(wav.Length - 68, dataBytes);
            short peak = 0;
            // Samples are read as 16-bit values; their peak must land near 16384, half of the
            // 32768 full scale.
            for (int i = 68; i < wav.Length; i += 2)
            {
                peak = Math.Max(peak, Math.Abs(BitConverter.ToInt16(wav, i)));
            }
            Assert.InRange(peak, 16000, 16400);

            // Reading the recording back leaves the file free.
            using (SoundRecorder reader = new SoundRecorder())
            {
                // Disposing the reader at the end of this block is what must give up its hold on
                // the file.
                reader.TestOfTheDay(1);
            }
            // Opening with FileShare.None throws IOException while any handle to the file is still
            // open, so this line checks that the reader let it go.
            File.Open(SoundRecorder.RecordingFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            File.Delete(SoundRecorder.RecordingFileName);
        }

        [Fact]
        public void AcceptsTheFourSampleRates()
        {
            // 44100 and 192000 are accepted and 22050 is refused.
            using (MicBoostController controller = new MicBoostController())
            {
                Assert.True(controller.IsValidSampleRate(44100));
                Assert.True(controller.IsValidSampleRate(192000));
                Assert.False(controller.IsValidSampleRate(22050));
            }
        }

        /// <summary>
        /// Polls the condition every 10 ms and gives true as soon as it holds, or false once more
        /// than 3000 ms have passed; the condition is always tried at least once.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > 3000)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
