using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CoreAudioApi;
using JackDriver;
using Microsoft.Win32;
using RalreTra;
using Xunit;

namespace ClapTests
{
    [Collection("Registry")]
    public class RalreTraTests
    {
        /// <summary>
        /// Endpoint keys sit under Render or Capture, named by the second brace part of the
        /// endpoint id; their FxProperties subkey holds the endpoint's effect registrations.
        /// </summary>
        private const string MMDevices = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\";
        private const string Brinovel = @"Software\Brinovel";

        public RalreTraTests()
        {
            AudioHost.Reset();
            // With false, DeleteSubKeyTree skips a missing key instead of throwing, so the cleanup
            // also works when nothing was seeded.
            Registry.LocalMachine.DeleteSubKeyTree(Brinovel, false);
            Registry.LocalMachine.DeleteSubKeyTree(MMDevices + "Render", false);
            Registry.LocalMachine.DeleteSubKeyTree(MMDevices + "Capture", false);
        }

        /// <summary>
        /// Creates the key if needed; an int is stored as a DWORD and comes back from Read as an
        /// int, a byte array as binary, a string as a string value.
        /// </summary>
        private static void Seed(string subPath, string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subPath))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Gives null when the key or the value is missing, so a test can tell an unwritten value
        /// from a written 0.
        /// </summary>
        private static object Read(string subPath, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subPath))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// The effects as the sound card's installer registers them: EQ and surround in the
        /// speakers' LFX chain, the bass enhancer in their GFX chain, the band expander as their
        /// post-mix effect; Andrea in the microphone's LFX chain, AEC as its pre-mix effect.
        /// </summary>
        private static void SeedEffects()
        {
            // A chain id in FxProperties names a key under ChainAPO\LFX or ChainAPO\GFX whose
            // numbered values hold the chain's effect CLSIDs; a mix effect is stored as a CLSID in
            // FxProperties itself.
            string speakers = MMDevices + @"Render\{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b01}\FxProperties";
            string microphone = MMDevices + @"Capture\{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b02}\FxProperties";
            Seed(speakers, BindingDefines.csPropertyKey_ChainFX_LFX_ChainID, 1);
            Seed(speakers, BindingDefines.csPropertyKey_ChainFX_GFX_ChainID, 2);
            Seed(speakers, BindingDefines.csPropertyKey_SYSFX_POSTMIX_CLSID, BindingDefines.csBandExpander_SYSFX_POSTMIX_CLSID);
            Seed(Brinovel + @"\APO\ChainAPO\LFX\1", "0", BindingDefines.csUserEqualizer_SYSFX_PREMIX_CLSID);
            Seed(Brinovel + @"\APO\ChainAPO\LFX\1", "1", BindingDefines.csVirtualizer_SYSFX_PREMIX_CLSID);
            Seed(Brinovel + @"\APO\ChainAPO\GFX\2", "0", BindingDefines.csBassEnhancer_SYSFX_POSTMIX_CLSID);
            Seed(microphone, BindingDefines.csPropertyKey_ChainFX_LFX_ChainID, 3);
            // 0x0B is binary 1011, with bits 0, 1 and 3 set and bit 2 clear; the Andrea test
            // expects three of the four features available and aggressive beam forming not.
            Seed(microphone, BindingDefines.csAndrea_ExposedFeatures, 0x0B);
            Seed(microphone, BindingDefines.csPropertyKey_SYSFX_PREMIX_CLSID, BindingDefines.csFennoTo_SYSFX_PREMIX_CLSID);
            Seed(Brinovel + @"\APO\ChainAPO\LFX\3", "0", BindingDefines.csAndrea_SYSFX_PREMIX_CLSID);
        }

        /// <summary>
        /// Finds an entry by its full endpoint id with a linear scan, or null if none matches.
        /// </summary>
        private static AudioEndpoint Endpoint(AudioEndpoints endpoints, string id)
        {
            foreach (AudioEndpoint endpoint in endpoints)
            {
                if (endpoint.ID == id)
                {
                    return endpoint;
                }
            }
            return null;
        }

        [Fact]
        public void AudioEndpointsHoldsTheSoundCardsEndpoints()
        {
            AudioEndpoints endpoints = new AudioEndpoints();
            // Only the speakers and the microphone are entries; the headphones are inactive after
            // Reset, and the HDMI output, which can be made the default and so is active, is not
            // among them.
            Assert.Equal(2, endpoints.NumEndpoints);
            Assert.NotNull(Endpoint(endpoints, Devices.Speakers));
            Assert.NotNull(Endpoint(endpoints, Devices.Microphone));
            Assert.Equal(4210, endpoints.Codec);
            // AnyEffects is false because the constructor deleted every effect registration.
            Assert.False(endpoints.AnyEffects);
            // Same checks identity: the default is the collection's own entry, not a new object
            // for the same endpoint.
            Assert.Same(Endpoint(endpoints, Devices.Speakers), endpoints.GetDefaultDevice(EDataFlow.eRender));
            Assert.Equal("Speakers", endpoints.GetDefaultDevice(EDataFlow.eRender).ToString());
            Assert.NotNull(endpoints.JackRetask);
            Assert.NotNull(endpoints.SendVerbs);

            MMDeviceEnumerator en = new MMDeviceEnumerator();
            ObservableCollection<AudioEndpoint> collection = endpoints;
            bool registered;
            MMDevice microphone = en.GetDevice(Devices.Microphone);
            // IsInCollection gives the index of the device's entry and sets registered; a device
            // with no entry gives -1 and false.
            Assert.Equal(endpoints.IndexOf(Endpoint(endpoints, Devices.Microphone)), AudioEndpoints.IsInCollection(ref microphone, ref collection, out registered));
            Assert.True(registered);

            // A headset is plugged in: the playback page adds what the collection lacks.
            AudioHost.SetState(Devices.Headphones, EDeviceState.DEVICE_STATE_ACTIVE);
            MMDevice headphones = en.GetDevice(Devices.Headphones);
            // The collection was built before the headphones became active, so it has no entry for
            // them.
            Assert.Equal(-1, AudioEndpoints.IsInCollection(ref headphones, ref collection, out registered));
            Assert.False(registered);

            // The speakers are removed: their entry tells the page.
            AudioEndpoint speakers = Endpoint(endpoints, Devices.Speakers);
            List<string> changes = new List<string>();
            speakers.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            AudioHost.SetState(Devices.Speakers, EDeviceState.DEVICE_STATE_NOTPRESENT);
            Assert.Contains("ActiveState", changes);
            Assert.False(speakers.ActiveState);
        }

        [Fact]
        public void AudioEndpointVolumeMuteAndChannelLevelsReachTheDevice()
        {
            MMDevice device = new MMDeviceEnumerator().GetDevice(Devices.Speakers);
            // The model shows levels from 0 to 100 while the device keeps scalars from 0 to 1: 75
            // here matches a device scalar of 0.75, and the 40 and 30 written below reach it as
            // 0.4 and 0.3. The third argument of Assert.Equal is the number of decimal places
            // compared.
            AudioEndpoint speakers = new AudioEndpoint(device);
            Assert.Equal(75f, speakers.VolumeLevel, 3);
            Assert.Equal(75f, speakers.EndpointChannelLevels[1].VolumeLevelScalar, 3);

            speakers.VolumeLevel = 40f;
            speakers.IsMuted = true;
            speakers.EndpointChannelLevels[1].VolumeLevelScalar = 30f;
            Assert.Equal(0.4f, device.AudioEndpointVolume.MasterVolumeLevelScalar, 3);
            Assert.True(device.AudioEndpointVolume.Mute);
            Assert.Equal(0.3f, device.AudioEndpointVolume.Channels[1].VolumeLevelScalar, 3);

            // The user moves the left channel in Windows' own mixer.
            List<string> changes = new List<string>();
            speakers.EndpointChannelLevels[0].PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            // A change made through another MMDevice for the same endpoint still reaches the
            // model's channel entry, which converts 0.6 to 60 and raises PropertyChanged.
            new MMDeviceEnumerator().GetDevice(Devices.Speakers).AudioEndpointVolume.Channels[0].VolumeLevelScalar = 0.6f;
            Assert.Equal(60f, speakers.EndpointChannelLevels[0].VolumeLevelScalar, 3);
            Assert.Contains("VolumeLevelScalar", changes);
            Assert.Equal(0.6f, device.AudioEndpointVolume.Channels[0].VolumeLevelScalar, 3);

            // A channel's level in decibels reaches the device as it is.
            speakers.EndpointChannelLevels[0].VolumeLevel = -6f;
            Assert.Equal(-6f, device.AudioEndpointVolume.Channels[0].VolumeLevel, 2);
        }

        [Fact]
        public void EffectModelsAreFoundFromTheRegisteredChainsAndMixEffects()
        {
            SeedEffects();
            AudioEndpoints endpoints = new AudioEndpoints();
            AudioEndpoint speakers = Endpoint(endpoints, Devices.Speakers);
            AudioEndpoint microphone = Endpoint(endpoints, Devices.Microphone);
            Assert.True(endpoints.AnyEffects);
            Assert.True(speakers.EQEffect.Exists);
            Assert.True(speakers.CVTEffect.Exists);
            // The bass enhancer is found through the GFX chain and the band expander through the
            // post-mix CLSID, and both report GFXExists.
            Assert.True(speakers.BassEnhancerEffect.GFXExists);
            Assert.True(speakers.BandExpanderEffect.GFXExists);
            // Andrea is found in the microphone's LFX chain 3 and AEC through its pre-mix CLSID.
            Assert.True(microphone.AndreaEffects.LFXExists);
            Assert.True(microphone.AECEffect.Exists);
            // An effect not registered for an endpoint gives a null model, not one with Exists
            // false.
            Assert.Null(microphone.EQEffect);
        }

        [Fact]
        public void EqualizerLoadsPresetsAndKeepsBandEditsAsCustom()
        {
            SeedEffects();
            // A preset is a comma-separated list of gains, one per band; Rock has ten.
            Seed(Brinovel + @"\APO\EQAPO\Presets", "Rock", "5,4,3,2,1,0,1,2,3,4");
            // Per-device EQ settings sit under EQAPO in a key named by the full endpoint id.
            string device = Brinovel + @"\APO\EQAPO\" + Devices.Speakers;
            EQEffectClass eq = new EQEffectClass(new MMDeviceEnumerator().GetDevice(Devices.Speakers));
            // PresetNames lists the stored presets with Custom after them.
            Assert.Equal(new[] { "Rock", "Custom" }, eq.PresetNames);

            eq.SelectedPresetName = "Rock";
            // Band 2 takes the third value of Rock's list, 3; selecting a preset also writes its
            // gains to the device's Gains value.
            Assert.Equal(3, eq.EQBands.EQBands[2].Gain);
            Assert.Equal("5,4,3,2,1,0,1,2,3,4", Read(device, "Gains"));

            // Editing a band moves the selection to Custom and rewrites Gains with -6 in place of
            // 5.
            eq.EQBands.EQBands[0].Gain = -6;
            Assert.Equal("Custom", eq.SelectedPresetName);
            Assert.Equal("-6,4,3,2,1,0,1,2,3,4", Read(device, "Gains"));
            // SaveCustomPreset stores the current gains in the Custom value, and selecting Custom
            // again after Rock brings back the -6.
            eq.SaveCustomPreset();
            Assert.Equal("-6,4,3,2,1,0,1,2,3,4", Read(device, "Custom"));

            eq.SelectedPresetName = "Rock";
            eq.SelectedPresetName = "Custom";
            Assert.Equal(-6, eq.EQBands.EQBands[0].Gain);

            // Enabled is written as the DWORD 1 and read back by a new model.
            eq.Enabled = true;
            Assert.Equal(1, Read(device, "Enable"));
            Assert.True(new EQEffectClass(new MMDeviceEnumerator().GetDevice(Devices.Speakers)).Enabled);
        }

        [Fact]
        public void BassEnhancerAndBandExpanderDriveTheirApis()
        {
            SeedEffects();
            MMDevice speakers = new MMDeviceEnumerator().GetDevice(Devices.Speakers);
            BassEnhancerEffectClass bass = new BassEnhancerEffectClass(speakers);
            Assert.True(bass.Initialized);
            bass.GFXEnabledState = true;
            bass.Frequency = 120;
            bass.Attack = 7;
            BandExpanderEffectClass expander = new BandExpanderEffectClass(speakers);
            Assert.True(expander.Initialized);
            expander.Gain = 9;

            // A new model reads back what the APIs hold.
            bass = new BassEnhancerEffectClass(speakers);
            Assert.True(bass.GFXEnabledState);
            Assert.Equal(120, bass.Frequency);
            Assert.Equal(7, bass.Attack);
            Assert.Equal(9, new BandExpanderEffectClass(speakers).Gain);
        }

        [Fact]
        public void SurroundWritesProfileAndSpeakerAnglesIntoTheConfig()
        {
            SeedEffects();
            string cvt = Brinovel + @"\APO\CVTAPO";
            // Profiles are comma-separated names and angles space-separated numbers.
            Seed(cvt, "VisibleSurroundProfiles", "Stereo Speakers, Stereo Headphones, Pass Through, Custom");
            Seed(cvt, "VisibleRealSpeakerAngles", "10 20 30");
            Seed(cvt, "VisibleVirtualSpeakerAngles", "30 45 60");
            string device = cvt + @"\" + Devices.Speakers;
            CVTEffectClass surround = new CVTEffectClass(new MMDeviceEnumerator().GetDevice(Devices.Speakers));
            // Building the model writes Config 0 for the device, whose key the constructor's
            // cleanup had removed.
            Assert.Equal(0, Read(device, "Config"));
            // Only Custom, the last profile, is flagged as custom.
            Assert.Equal(new[] { false, false, false, true }, surround.TheSurroundProfilesWrapper.IsCustomCollection);

            surround.Enable = true;
            Assert.Equal(1, Read(device, "Enable"));
            surround.TheSurroundProfilesWrapper.SelectedConfigIndex = 1;
            // List position 1, Stereo Headphones, is stored as Config 2, while GUIConfigIndex
            // keeps the position 1.
            Assert.Equal(2, Read(device, "Config"));
            Assert.Equal(1, Read(device, "GUIConfigIndex"));

            surround.TheRealSpeakerAnglesWrapper.SelectedRealSpeakerAngleIndex = 1;
            // Choosing the real angle at index 1 replaces Config with 0xF0F1F and stores the index
            // 1.
            Assert.Equal(0xF0F1F, Read(device, "Config"));
            Assert.Equal(1, Read(device, "RealSpeakerAngleIndex"));
            surround.TheVirtualSpeakerAnglesWrapper.SelectedVirtualSpeakerAngleIndex = 1;
            // Choosing the virtual angle at index 1 changes only bits 8 to 15 of Config, from 0x0F
            // to 0x02, and stores VirtualSpeakerAngleIndex 2 rather than the list position.
            Assert.Equal(0xF021F, Read(device, "Config"));
            Assert.Equal(2, Read(device, "VirtualSpeakerAngleIndex"));
        }

        [Fact]
        public void AndreaOffersTheExposedFeaturesAndDrivesTheFilters()
        {
            SeedEffects();
            MMDevice microphone = new MMDeviceEnumerator().GetDevice(Devices.Microphone);
            AndreaEffectsClass andrea = new AndreaEffectsClass(microphone);
            Assert.True(andrea.Initialized);
            Assert.True(andrea.TheAndreaAPOInterface.IsAndreaAPOEnabled());
            // These four availability flags follow the ExposedFeatures value seeded as 0x0B.
            Assert.True(andrea.CaptureNoiseCancellationAvailable);
            Assert.True(andrea.LightBeamFormingAvailable);
            Assert.False(andrea.AggressiveBeamFormingAvailable);
            Assert.True(andrea.AcousticEchoCancellationAvailable);

            andrea.LightBeamFormingEnabled = true;
            andrea.AcousticEchoCancellationEnabled = true;
            // A second model reads the two enabled filters back; noise cancellation, never set,
            // stays off.
            AndreaEffectsClass again = new AndreaEffectsClass(microphone);
            Assert.True(again.LightBeamFormingEnabled);
            Assert.True(again.AcousticEchoCancellationEnabled);
            Assert.False(again.CaptureNoiseCancellationEnabled);
        }

        [Fact]
        public void EchoCancellingIsEnabledInTheRegistry()
        {
            SeedEffects();
            MMDevice microphone = new MMDeviceEnumerator().GetDevice(Devices.Microphone);
            string device = Brinovel + @"\APO\AECAPO\" + Devices.Microphone;
            AECEffectClass aec = new AECEffectClass(microphone);
            Assert.False(aec.Enable);
            // Building the model writes Enable 0 under AECAPO for the microphone, so Read finds 0
            // rather than null.
            Assert.Equal(0, Read(device, "Enable"));
            aec.Enable = true;
            Assert.True(new AECEffectClass(microphone).Enable);
        }

        [Fact]
        public void JackRetaskReadsItsStateFromTheRegistryAndTheDriverKey()
        {
            // This is Windows' device setup class for sound, video and game controllers; the test
            // rebuilds it with instance keys 0000 to 0002, only the last holding the cs420x
            // subkey.
            string driverClass = @"SYSTEM\ControlSet001\Control\Class\{4D36E96C-E325-11CE-BFC1-08002BE10318}";
            Registry.LocalMachine.DeleteSubKeyTree(driverClass, false);
            Registry.LocalMachine.CreateSubKey(driverClass + @"\0000").Close();
            Registry.LocalMachine.CreateSubKey(driverClass + @"\0001").Close();
            // The codec's driver has the highest index. Windows compares value names whatever
            // their case; Mono's registry needs the upper-case name.
            Seed(driverClass + @"\0002\cs420x", "N05HPLIJACKINSERTED", new byte[] { 1 });
            // JackRetaskEnable 1 is what makes Enabled true below.
            Seed(Brinovel + @"\Common", "JackRetaskEnable", 1);

            // The driver's jack detection is not loaded, so no popup is armed.
            JackDetection.IsPresent = false;
            try
            {
                // IsPluggedIn reads the 1 seeded as N05HPLIJACKINSERTED.
                JackRetask retask = new JackRetask(4210);
                Assert.True(retask.Exists);
                Assert.True(retask.Enabled);
                Assert.True(retask.IsPluggedIn);
                Assert.False(retask.AllowPopupVisible);

                // Setting AllowPopupVisible still stores JackRetaskPopupVisible 1, although the
                // getter gave false.
                retask.AllowPopupVisible = true;
                Assert.Equal(1, Read(Brinovel + @"\Common", "JackRetaskPopupVisible"));
                // The jack holds one type at a time: setting line-in after headphones clears
                // DeviceIsHP.
                retask.DeviceIsHP = true;
                retask.DeviceIsLineIn = true;
                Assert.False(retask.DeviceIsHP);
                Assert.True(retask.DeviceIsLineIn);
                // Codec 4213 does not see the inserted flag seeded for 4210.
                Assert.False(new JackRetask(4213).IsPluggedIn);
            }
            finally
            {
                // IsPresent is static and read by other tests, so it is restored even when an
                // assertion fails.
                JackDetection.IsPresent = true;
            }
            // Codec 4211 has no jack retasking even with the driver present.
            Assert.False(new JackRetask(4210 + 1).Exists);
        }

        [Fact]
        public void PlugDetectPassesTheDeviceTypeAndTheInsertionEvent()
        {
            PlugDetect plugDetect = new PlugDetect();
            int result = -1;
            string deviceType = null;
            Assert.True(plugDetect.Initialize());
            IntPtr insertion = plugDetect.CreateTheInsertionEvent();
            // RegisterForEvent returns 0 on success; the handle stays open until CloseEventHandle
            // below.
            Assert.Equal(0, plugDetect.RegisterForEvent(insertion, ref result));
            plugDetect.SetDeviceType("Line In", ref result);
            Assert.Equal(0, plugDetect.GetDeviceType(ref deviceType, ref result));
            Assert.Equal("Line In", deviceType);

            // Starts at 1 so that a 0, WAIT_OBJECT_0, can only come from WaitForObj returning
            // because the event was signalled.
            uint waited = 1;
            Thread waiter = new Thread(() => waited = plugDetect.WaitForObj(insertion));
            waiter.Start();
            // InsertJack may run before the waiter blocks; a set event stays signalled until a
            // wait takes it, so the order does not matter.
            JackDetection.InsertJack();
            // The timeout keeps a missed signal from hanging the test run.
            Assert.True(waiter.Join(3000));
            Assert.Equal(0u, waited);
            plugDetect.CloseEventHandle(insertion);
            plugDetect.SetDeviceType("Headphones", ref result);
        }

        [Fact]
        public void RegistryChangeMonitorReportsAChangedValue()
        {
            string watched = Brinovel + @"\Watched";
            // The value exists before monitoring starts, so only the later write counts as a
            // change.
            Seed(watched, "N05HPLIJACKINSERTED", new byte[] { 1 });
            using (ManualResetEvent changed = new ManualResetEvent(false))
            using (RegistryChangeMonitor monitor = new RegistryChangeMonitor(Registry.LocalMachine.Name + @"\" + watched, RegistryChangeMonitor.REG_NOTIFY_CHANGE.LAST_SET))
            {
                monitor.Changed += (sender, e) => changed.Set();
                // The monitor gets the full key path starting with HKEY_LOCAL_MACHINE, the Name of
                // Registry.LocalMachine, and LAST_SET to watch writes to the key's values.
                monitor.Start();
                // No event within 300 ms of Start shows the monitor does not fire without a
                // change.
                Assert.False(changed.WaitOne(300));
                Seed(watched, "N05HPLIJACKINSERTED", new byte[] { 0 });
                Assert.True(changed.WaitOne(3000));
            }
        }

        [Fact]
        public void SendVerbsIsThereOnlyWhereTheRegistrySaysSo()
        {
            // With no SendVerbsForDemo value the feature does not exist; the value 0 makes it
            // exist but disabled, and 1, as the next test seeds, enabled.
            Assert.False(new SendVerbsForL20().Exists);
            Seed(Brinovel + @"\Common", "SendVerbsForDemo", 0);
            SendVerbsForL20 sendVerbs = new SendVerbsForL20();
            Assert.True(sendVerbs.Exists);
            Assert.False(sendVerbs.Enabled);
        }

        [Fact]
        public void PowerDownSendsItsVerbsInOrderThroughTheShell()
        {
            string log = System.IO.Path.GetTempPath() + "SendVerb.log";
            System.IO.File.Delete(log);
            Seed(Brinovel + @"\Common", "SendVerbsForDemo", 1);
            // Made on the program's UI thread, which has a dispatcher.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.ToString();
            SendVerbsForL20 sendVerbs = new SendVerbsForL20();
            Assert.True(sendVerbs.Enabled);

            // PowerDownL20 returns only after the verbs are in the log, as the log is read right
            // away; each line is one verb as 8 upper-case hex digits.
            sendVerbs.PowerDownL20();
            string[] verbs = System.IO.File.ReadAllLines(log);
            Assert.Equal(new[] { "00170500", "00171503", "0017160F", "0017170F", "02470301", "02450000", "02440089", "02450014", "02440080",
                                 "00170500", "02450016", "02440004", "02450015", "000F0000", "0244000F", "000F0000", "02440011", "02450016", "000F0000", "02440002" },
                         verbs.Take(20));
            Assert.Equal(new[] { "00171500", "0017160F", "0017170F" }, verbs.Skip(verbs.Length - 3));
            // Of the 251 verbs, only the first 20 and the last 3 are checked by value, in order.
            Assert.Equal(251, verbs.Length);
        }
    }
}
