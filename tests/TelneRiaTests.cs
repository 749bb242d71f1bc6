/*
 * Tests for the registry helpers RegKey and CRegistryIO, run against Mono's file registry, and for
 * the audio classes TelneRia, BrinovelWavesApi and WavesEndpoint, run against the test endpoints
 * named in Devices. Registry tests write under Software\ClapTests and read values back, sometimes
 * through a second object or a raw RegistryKey, to show the data really reached the registry.
 * Audio tests call AudioHost.Reset first, so state left by one test does not reach the next.
 * Objects whose callbacks the engine may still call are kept in Open.
 */
using System;
using System.Collections.Generic;
using CoreAudioApi;
using Microsoft.Win32;
using TelneRia;
using Xunit;

namespace ClapTests
{
    /// <summary>
    /// Joining this collection runs these tests one after another with any others that share the
    /// registry or the audio host, and it builds RegistrySeed before the first of them.
    /// </summary>
    [Collection("Registry")]
    public class TelneRiaTests
    {

        // The engine calls the callbacks of every handle still open, so the objects that own
        // them live as long as the program would keep them.
        private static readonly List<object> Open = new List<object>();

        /// <summary>
        /// Each call builds a new RegKey for one value under a fixed subkey, so a write and the
        /// read after it go through separate objects.
        /// </summary>
        private static RegKey Key(string name, RegistryValueKind kind)
        {
            return new RegKey(Registry.LocalMachine, @"Software\ClapTests\RegKey", kind, name);
        }

        [Fact]
        public void RegKeyWritesAndReadsBackEachValueKind()
        {
            object value;
            byte[] blob;
            Assert.True(Key("Dword", RegistryValueKind.DWord).WriteKey((object)7));
            Assert.True(Key("Dword", RegistryValueKind.DWord).ReadKey(out value));
            // The boxed value must equal a boxed int 7, so a DWord value comes back as an int.
            Assert.Equal(7, value);
            Assert.True(Key("Text", RegistryValueKind.String).WriteKey("text"));
            Assert.True(Key("Text", RegistryValueKind.String).ReadKey(out value));
            Assert.Equal("text", value);
            Assert.True(Key("Blob", RegistryValueKind.Binary).WriteKey(new byte[] { 1, 2, 3 }));
            // Binary values read back through the byte-array overload of ReadKey.
            Assert.True(Key("Blob", RegistryValueKind.Binary).ReadKey(out blob));
            Assert.Equal(new byte[] { 1, 2, 3 }, blob);
            // A missing value, and on the next line a missing key, both give false rather than an
            // exception.
            Assert.False(Key("Missing", RegistryValueKind.DWord).ReadKey(out value));
            Assert.False(new RegKey(Registry.LocalMachine, @"Software\ClapTests\NoKey", RegistryValueKind.DWord, "x").ReadKey(out value));
        }

        [Fact]
        public void DwordWritesTakeBoolsAndStoreLargeUintsAsTheirBitPattern()
        {
            int dword;
            // 0xFFFFFFFE is above int.MaxValue, so it is stored by bit pattern and reads back as
            // the int -2.
            CRegistryIO.WriteKey(Key("Mask", RegistryValueKind.DWord), 0xFFFFFFFEu);
            Assert.True(CRegistryIO.ReadDWORD(Registry.LocalMachine, @"Software\ClapTests\RegKey", "Mask", out dword));
            Assert.Equal(unchecked((int)0xFFFFFFFEu), dword);
            // A bool written to a DWord value is stored as 1.
            CRegistryIO.WriteKey(Key("Flag", RegistryValueKind.DWord), true);
            Assert.True(CRegistryIO.ReadDWORD(Registry.LocalMachine, @"Software\ClapTests\RegKey", "Flag", out dword));
            Assert.Equal(1, dword);
            CRegistryIO.WriteKey(Key("Text", RegistryValueKind.String), "text");
            // ReadDWORD gives false when the value has the String kind.
            Assert.False(CRegistryIO.ReadDWORD(Registry.LocalMachine, @"Software\ClapTests\RegKey", "Text", out dword));
        }

        [Fact]
        public void CountsValuesAndSubKeys()
        {
            // Passing false makes the delete quiet when the key is absent, so the counts below
            // always start from a missing key.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\ClapTests\Count", false);
            RegKey key = new RegKey(Registry.LocalMachine, @"Software\ClapTests\Count", RegistryValueKind.String, "a");
            int count;
            // Both counts report false while the key does not exist.
            Assert.False(key.ValueCount(out count));
            Assert.False(key.SubKeyCount(out count));
            key.WriteKey("1");
            // Changing ValueName lets one instance write a second value in the same key.
            key.ValueName = "b";
            key.WriteKey("2");
            // Writing through a RegKey for a deeper path creates the Sub key, which is the one
            // subkey counted below.
            new RegKey(Registry.LocalMachine, @"Software\ClapTests\Count\Sub", RegistryValueKind.String, "c").WriteKey("3");
            Assert.True(key.ValueCount(out count));
            Assert.Equal(2, count);
            Assert.True(key.SubKeyCount(out count));
            Assert.Equal(1, count);
            // The instance method takes only a path and returns the count directly.
            Assert.Equal(1, new CRegistryIO().GetSubKeyCount(@"Software\ClapTests\Count"));
            string text;
            Assert.True(CRegistryIO.ReadString(Registry.LocalMachine, @"Software\ClapTests\Count", "b", out text));
            Assert.Equal("2", text);
            Assert.False(CRegistryIO.ReadString(Registry.LocalMachine, @"Software\ClapTests\Count", "z", out text));
        }

        [Fact]
        public void MovesKeysUnderTheEndpointsPropertyStores()
        {
            MMDeviceEnumerator en = new MMDeviceEnumerator();
            RegKey key = new RegKey();
            key.MoveKeyToFxProperties(en.GetDevice(Devices.Speakers));
            Assert.Equal(@"Software\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Render\{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b01}\FxProperties", key.SubPath);
            key.MoveKeyToProperties(en.GetDevice(Devices.Microphone));
            Assert.Equal(@"Software\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Capture\{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b02}\Properties", key.SubPath);
            key.MoveKeyToProperties(null);
            Assert.EndsWith(@"\Properties", key.SubPath);
        }

        [Fact]
        public void InstanceReadsUpperCaseTheValueName()
        {
            CRegistryIO io = new CRegistryIO();
            io.AudioSubKey = @"Software\ClapTests\Instance";
            // Values written with upper-case names are found by reads that use mixed or lower
            // case.
            Assert.True(io.Write("NAME", "value"));
            Assert.Equal("value", io.Read("Name"));
            Assert.True(io.Write("NUMBER", 5));
            // The int 5 reads back as the string "5", so Read returns text.
            Assert.Equal("5", io.Read("number"));
            Assert.Null(io.Read("missing"));
            Assert.True(io.WriteBinary("FLAG", new byte[] { 1, 0 }));
            // The two-byte blob written as FLAG reads back as the string "1".
            Assert.Equal("1", io.ReadBinaryValue(@"Software\ClapTests\Instance", "Flag"));
            Assert.Null(io.ReadBinaryValue(@"Software\ClapTests\NoKey", "Flag"));
        }

        [Fact]
        public void SetsAndClearsTheRunKeyForAutoStartup()
        {
            // The Run key is created first so that the write below opens an existing key; Close
            // releases the handle at once.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").Close();
            CRegistryIO io = new CRegistryIO();
            Assert.True(io.WriteRunKeyForAutoStartup("ClapTests", @"C:\ClapGUI.exe"));
            Assert.True(io.IsRunKeyForAutoStartupSet("ClapTests"));
            Assert.True(io.DeleteRunKeyForAutoStartup("ClapTests"));
            Assert.False(io.IsRunKeyForAutoStartupSet("ClapTests"));
        }

        [Fact]
        public void SetSampleRateWritesTheFormatOfTheDefaultRenderEndpoint()
        {
            AudioHost.Reset();
            string properties = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Render\{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b01}\Properties";
            string name = "{f19f064d-082c-4e27-bc73-6882a1bb8e4c},0";
            // The speakers' Properties key is removed, so its presence later shows that a write
            // took place.
            Registry.LocalMachine.DeleteSubKeyTree(properties, false);
            TelneRia.TelneRia telneRia = new TelneRia.TelneRia();

            // A 16-bit format at 22050 Hz and a 20-bit format at 48000 Hz are both refused, and
            // the next check shows a refused call writes nothing.
            Assert.False(telneRia.SetSampleRate(16, 22050, 2));
            Assert.False(telneRia.SetSampleRate(20, 48000, 2));
            Assert.Null(Registry.LocalMachine.OpenSubKey(properties));

            Assert.True(telneRia.SetSampleRate(24, 48000, 2));
            // The value is a blob whose WAVEFORMATEX part starts at byte 8: format tag, channels,
            // sample rate, average bytes per second, block align and bits per sample.
            byte[] blob = (byte[])Registry.LocalMachine.OpenSubKey(properties).GetValue(name);
            Assert.Equal(0x41, BitConverter.ToInt32(blob, 0));
            Assert.Equal(0xFFFE, BitConverter.ToUInt16(blob, 8));
            Assert.Equal(2, BitConverter.ToUInt16(blob, 10));
            Assert.Equal(48000u, BitConverter.ToUInt32(blob, 12));
            // 384000 is 48000 samples times the block align of 8, and 8 is 2 channels times 4
            // bytes, since the 24-bit samples sit in 32-bit containers.
            Assert.Equal(384000u, BitConverter.ToUInt32(blob, 16));
            Assert.Equal(8, BitConverter.ToUInt16(blob, 20));
            Assert.Equal(32, BitConverter.ToUInt16(blob, 22));
        }

        [Fact]
        public void RecognisesTheSoundCardsEndpoints()
        {
            MMDeviceEnumerator en = new MMDeviceEnumerator();
            Assert.True(TelneRia.TelneRia.IsBrinovelDevice(en.GetDevice(Devices.Speakers)));
            Assert.False(TelneRia.TelneRia.IsBrinovelDevice(en.GetDevice(Devices.Hdmi)));
            // The hardware-id check works on the EndpointHardwareID string alone, without the
            // device.
            Assert.True(TelneRia.TelneRia.IsBrinovelEndpointHardwareId(en.GetDevice(Devices.Microphone).EndpointHardwareID));
            Assert.False(TelneRia.TelneRia.IsBrinovelEndpointHardwareId(en.GetDevice(Devices.Hdmi).EndpointHardwareID));
        }

        [Fact]
        public void FreshTestCountsItsCalls()
        {
            // The first call on a new instance returns 1; the argument plays no part in the
            // result.
            Assert.Equal(1, new TelneRia.TelneRia().FreshTest("ignored"));
        }

        [Fact]
        public void WavesApiRegistersThePresetFilesOnce()
        {
            AudioHost.Reset();
            const string cap = @"SOFTWARE\Brinovel\CAP";
            // Removing the CAP key makes the first construction start without a marker.
            Registry.LocalMachine.DeleteSubKeyTree(cap, false);

            // Constructing the api writes the MPSInitOccurred marker with the text "True".
            Open.Add(new BrinovelWavesApi());
            Assert.Equal("True", Registry.LocalMachine.OpenSubKey(cap).GetValue("MPSInitOccurred"));

            // Windows finds the marker whatever its case; Mono's registry needs the upper-case name.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(cap, true))
            {
                key.DeleteValue("MPSInitOccurred");
                key.SetValue("MPSINITOCCURRED", "True");
            }
            Open.Add(new BrinovelWavesApi());
            // The second construction finds the upper-case marker and does not write the
            // mixed-case one again, which shows the registration ran only once.
            Assert.Null(Registry.LocalMachine.OpenSubKey(cap).GetValue("MPSInitOccurred"));
        }

        [Fact]
        public unsafe void WavesApiFollowsThePresetOfItsEndpoints()
        {
            AudioHost.Reset();
            MMDeviceEnumerator en = new MMDeviceEnumerator();
            MMDevice speakers = en.GetDevice(Devices.Speakers);
            BrinovelWavesApi api = new BrinovelWavesApi();
            WavesEndpoint shell = new WavesEndpoint(speakers, false);
            Open.Add(api);
            Open.Add(shell);
            List<int[]> changes = new List<int[]>();
            // The handler keeps the output type and sound mode of each preset change.
            api.PresetChangedEvent += (device, output, sound, user) => changes.Add(new[] { output, sound });

            // Another client of the engine, such as the effect shell, makes a preset active.
            Assert.True(shell.WavesPreset_SetActiveTorritix(true, 1, 2));
            // The api reads back sound mode 2 and output type 1 set through the shell, so both
            // objects see the same engine state.
            Assert.Equal(2, api.GetActiveSoundModeFromWavesDatabase(speakers));
            Assert.Equal(1, api.GetOutputType(speakers));
            Assert.Equal(-1, api.GetOutputType(en.GetDevice(Devices.Hdmi)));

            // Earlier events are dropped, so the check below sees only those raised by this
            // update.
            changes.Clear();
            api.UpdateParameter(speakers, eWavesParams.PARAM_BASS_ON, 1, false, false, 0, true, true, true, eWavesSubtypes.SUBTYPE_LEVELER_NORMAL);
            Assert.Contains(changes, c => c[0] == 1 && c[1] == 2);
            double bassOn;
            // Parameter index 6 of output 1, sound 2 reads 1.0, the value just written as
            // PARAM_BASS_ON.
            Assert.True(shell.WavesPreset_GetParameterTorritix(false, 6, &bassOn, 1, 2));
            Assert.Equal(1.0, bassOn);
        }

        [Fact]
        public unsafe void SubTypeUpdatesClearTheirOwnBitsAndKeepTheOthers()
        {
            AudioHost.Reset();
            MMDeviceEnumerator en = new MMDeviceEnumerator();
            MMDevice speakers = en.GetDevice(Devices.Speakers);
            MMDevice mic = en.GetDevice(Devices.Microphone);
            // The MVP flag is written before the api is constructed.
            EnableMaxxVoicePro();
            BrinovelWavesApi api = new BrinovelWavesApi();
            WavesEndpoint render = new WavesEndpoint(speakers, false);
            WavesEndpoint capture = new WavesEndpoint(mic, false);
            Open.AddRange(new object[] { api, render, capture });
            uint type;

            // MaxxAudio: a Lync call is active; MaxxVolume goes off and back on, the leveler to midnight, then off.
            Assert.True(render.WavesPreset_SetTypeTorritix(false, -1, -1, 0x40));
            api.UpdateParameter(speakers, eWavesParams.PARAM_MAXXAUDIO_ON, 1, false, false, 0, true, false, true, eWavesSubtypes.SUBTYPE_LEVELER_MIDNIGHT);
            render.WavesPreset_GetTypeTorritix(false, -1, -1, &type);
            // 0x52 is 0x40 | 0x12: the Lync bit 0x40 is kept and this update sets 0x10 and 0x02.
            Assert.Equal(0x52u, type);
            api.UpdateParameter(speakers, eWavesParams.PARAM_MAXXAUDIO_ON, 1, false, false, 0, true, true, false, eWavesSubtypes.SUBTYPE_LEVELER_MIDNIGHT);
            render.WavesPreset_GetTypeTorritix(false, -1, -1, &type);
            // 0x44 is 0x40 | 0x04: the next update clears 0x10 and 0x02, sets 0x04 and still keeps
            // 0x40.
            Assert.Equal(0x44u, type);

            // MaxxVoice Pro: a Lync call is active; the single-speaker beam, the mic off, then the conference beam.
            Assert.True(capture.WavesPreset_SetType_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, -1, -1, 0x2));
            api.UpdateParameter(mic, (eWavesParams)eWavesMVPParams.MVAP_MAIN_ACTIVE, 1, true, true, eWavesMVPSubtypes.SUBTYPE_MAXXBEAM_SINGLE_SPEAKER, true, true, true, 0);
            capture.WavesPreset_GetType_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, -1, -1, &type);
            // 0x6 is the starting 0x2 plus 0x4 from the single-speaker update.
            Assert.Equal(0x6u, type);
            api.UpdateParameter(mic, (eWavesParams)eWavesMVPParams.MVAP_MAIN_ACTIVE, 0, false, true, eWavesMVPSubtypes.SUBTYPE_MAXXBEAM_SINGLE_SPEAKER, true, true, true, 0);
            capture.WavesPreset_GetType_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, -1, -1, &type);
            // 0x3: turning the mic off clears 0x4, sets 0x1 and keeps 0x2.
            Assert.Equal(0x3u, type);
            api.UpdateParameter(mic, (eWavesParams)eWavesMVPParams.MVAP_MAIN_ACTIVE, 1, true, true, eWavesMVPSubtypes.SUBTYPE_MAXXBEAM_CONFERENCE, true, true, true, 0);
            capture.WavesPreset_GetType_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, -1, -1, &type);
            // 0xA: the conference beam clears 0x1, sets 0x8 and still keeps 0x2.
            Assert.Equal(0xAu, type);
        }

        [Fact]
        public void AMicChangeRaisesTheCaptureEndpointsEvents()
        {
            AudioHost.Reset();
            MMDevice mic = new MMDeviceEnumerator().GetDevice(Devices.Microphone);
            EnableMaxxVoicePro();
            BrinovelWavesApi api = new BrinovelWavesApi();
            Open.Add(api);
            List<MMDevice> presets = new List<MMDevice>();
            api.PresetChangedEvent += (device, output, sound, user) => presets.Add(device);

            api.UpdateParameter(mic, (eWavesParams)eWavesMVPParams.MVAP_BEAMFORMING_SELECT, 1, true, true, eWavesMVPSubtypes.SUBTYPE_MAXXBEAM_CONFERENCE, true, true, true, 0);
            Assert.NotEmpty(presets);
            // Every preset event raised by this capture-side change carries the microphone, none a
            // render endpoint.
            Assert.All(presets, device => Assert.Equal(Devices.Microphone, device.ID));
        }

        /// <summary>
        /// CreateSubKey opens the CAP key or creates it, and the MVP value is stored as the
        /// one-byte blob {1}.
        /// </summary>
        private static void EnableMaxxVoicePro()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Brinovel\CAP"))
            {
                key.SetValue("MVP", new byte[] { 1 });
            }
        }
    }
}
