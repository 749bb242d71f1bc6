/*
 * Wraps the native effect engine in MaxxAudioAPOShell.dll or MaxxAudioAPOShell64.dll for one
 * render or capture MMDevice, and owns the engine handles it opens for that device. The
 * constructor opens the handles that match the device's data flow, registers two native change
 * callbacks, and then reads the output-mode and sound-mode counts that the bulk update methods
 * loop over. Most public methods first choose a handle, either through a bIsDb flag (the Torritix
 * and EQ families) or through an endpoint-type id (the _gen family), and then forward to the
 * 32-bit or 64-bit import that matches the process. UpdateParameter, UpdateSubPresets,
 * UpdateMVPSubPresets and UpdateLyncState read a preset type word, rewrite selected bits, and
 * write the result back to a range of output and sound modes. UnInitializeWaves releases and
 * zeroes the handles, and native callbacks are re-raised as PresetChangedEvent and
 * ParameterChangedEvent carrying this device.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using CoreAudioApi;

namespace TelneRia
{

    // Wavesdll wrapping class
    public class WavesEndpoint
    {
        // member variables:
        MMDevice m_device;
        /// <summary>
        /// Holds the engine handles and the valid and attempt flags for both directions. It is a
        /// struct stored in a field, so methods change it in place through m_wavesHandles.X.
        /// Copying it to a local and changing the copy would leave this object's state as it was.
        /// </summary>
        BrinovelWavesHandles m_wavesHandles;
        bool m_bIs64BitOS;
        /// <summary>
        /// When true, InitializeWavesRender opens the render effects without the device ID, so the
        /// effect names carry no endpoint suffix. Capture initialization does not read this flag.
        /// </summary>
        bool m_bIsMA3;

        // callback stuff
        WavesCallbackPresetChangedDelegate m_WavesPresetChangedCallback = null;
        /// <summary>
        /// These two fields hold the delegates passed to native code. They keep those delegates
        /// reachable for as long as the registration should last. RegisterWavesCallbacks treats a
        /// non-null field as already registered and skips it.
        /// </summary>
        WavesCallbackParameterChangedDelegate m_WavesParameterChangedCallback = null;

        // enums and structs
        public struct BrinovelWavesHandles
        {
            /// <summary>
            /// Effect 0 of the render preset set. It is chosen when bIsDb is true in the Torritix
            /// family, by WAVESEP_DB in GetWAVESFXPointer, and by CalcOutputModeNumber for the
            /// output-mode count.
            /// </summary>
            public IntPtr WAVESFXdb;      // waves FX handle of Torritix Effect
            /// <summary>
            /// Effect 1 of the same preset set. It is chosen when bIsDb is true in the EQ family,
            /// by WAVESEP_EQ, and by WavesPreset_GetNameEQMA3, which has no switch.
            /// </summary>
            public IntPtr WAVESFXeq;      // waves FX handle of Torritix Effect
            /// <summary>
            /// Opened from the render GFX effect. The non-Db EQ methods and WAVESEP_DVEQ use it,
            /// and UpdateParameter's PARAM_EQ_ON case writes through it.
            /// </summary>
            public IntPtr WAVESFXdvreq;   // waves FX handle of Direct Voice Renderer side chain eq
            /// <summary>
            /// Holds the same pointer as WAVESFXdvreq, so non-Db Torritix calls and non-Db EQ calls
            /// reach one native object. UnInitializeWavesRender releases that object once, through
            /// WAVESFXdvreq, and only zeroes this copy.
            /// </summary>
            public IntPtr WAVESFXdvr;     // waves FX handle of Direct Voice Renderer - is = to WAVESFXdvreq, (same variable)
            /// <summary>
            /// Set only by capture initialization (effect 2 of the preset set). Only
            /// GetWAVESFXPointer reads it, for WAVESEP_MVP.
            /// </summary>
            public IntPtr WAVESFXmvp;     // waves FX handle of MAXX Voice Pro
            /// <summary>
            /// Capture engine used by UpdateMVPSubPresets, the microphone cases of UpdateParameter,
            /// and, on capture devices, both callback registrations. It stays IntPtr.Zero on render
            /// endpoints.
            /// </summary>
            public IntPtr WAVESFXdvrmvp;  // waves FX handle of Direct Voice Capturer

            // valid flags
            public bool bRenderValid;
            /// <summary>
            /// The initialize method for each direction sets its valid flag and the matching
            /// uninitialize clears it. IsValidWavesEndpoint returns whichever flag matches the
            /// device's data flow.
            /// </summary>
            public bool bCaptureValid;

            // init flags
            public bool bHasAttemptedRenderInit;
            /// <summary>
            /// HasAttemptedInit reads one of these by data flow. RegisterWavesCallbacks returns
            /// early while the flag is false, so callbacks are registered only after an init
            /// attempt.
            /// </summary>
            public bool bHasAttemptedCaptureInit;
        }

        //
        // Waves Delegate Definitions
        //

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void WavesCallbackParameterChangedDelegate(uint nFuture, Double dFuture, IntPtr pUserData);

        /// <summary>
        /// Both delegate types are marked cdecl, so function pointers made from them match the
        /// calling convention the imports below declare. Their parameter lists have to match what
        /// the library calls back with, because the marshaller has no way to check the native side.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void WavesCallbackPresetChangedDelegate(int nOutputMode, int nSoundMode, IntPtr pUserData);

        //
        // c# events below
        //
        public delegate void WavesCallbackPresetChangedEvent(MMDevice theDevice, int nOutputMode, int nSoundMode, IntPtr pUserData);
        /// <summary>
        /// Raised from WavesPresetChangedCallback on whatever thread the library calls back on.
        /// This endpoint's MMDevice is prepended to the native arguments so handlers can tell
        /// endpoints apart.
        /// </summary>
        public event WavesCallbackPresetChangedEvent PresetChangedEvent;

        public delegate void WavesCallbackParameterChangedEvent(MMDevice theDevice, uint nFuture, Double dFuture, IntPtr pUserData);
        /// <summary>
        /// Raised from WavesParameterChangedCallback in the same way. The two native values and the
        /// user-data pointer are forwarded unchanged.
        /// </summary>
        public event WavesCallbackParameterChangedEvent ParameterChangedEvent;

        /// <summary>
        /// The order of steps matters. InitializeWaves opens the handles and registers callbacks,
        /// and only then can InitializeMemberVars ask those handles for the mode counts. Swapping
        /// the two calls would query counts through handles that are still IntPtr.Zero.
        /// </summary>
        public WavesEndpoint(MMDevice theDevice, bool isMA3)
        {
            // init member vars
            m_device = theDevice;
            // Has to be stored before InitializeWaves runs, because render initialization reads it
            // when it builds the effect names.
            m_bIsMA3 = isMA3;
            // Chooses between the MaxxAudioAPOShell.dll and MaxxAudioAPOShell64.dll imports by
            // the bitness of this process, which loads only a library of its own bitness. Every
            // wrapper below branches on this flag.
            m_bIs64BitOS = Environment.Is64BitProcess;

            // init the handles
            m_wavesHandles = new BrinovelWavesHandles();

            // init the waves endpoint
            InitializeWaves();

            // init output mode, sound mode count
            InitializeMemberVars();

        }

        /// <summary>
        /// The device identifier from the MMDevice. Render initialization appends it to the effect
        /// names unless the endpoint is MA3.
        /// </summary>
        public String ID
        {
            get
            {
                return m_device.ID;
            }
        }

        /// <summary>
        /// Exposes the render handle that is shared with WAVESFXdvreq. It is IntPtr.Zero on capture
        /// endpoints, since capture initialization never assigns it, and again after render
        /// uninitialize.
        /// </summary>
        public IntPtr WAVESFXdvr
        {
            get
            {
                return m_wavesHandles.WAVESFXdvr;
            }
        }

        /// <summary>
        /// IntPtr.Zero until render initialization sets it, and IntPtr.Zero again after
        /// UnInitializeWavesRender. The bIsDb registration paths pass it straight to the library.
        /// </summary>
        public IntPtr WAVESFXdb
        {
            get
            {
                return m_wavesHandles.WAVESFXdb;
            }
        }



        // returns true if we attempted to init regardless of if it was successfull, false otherwise
        public bool HasAttemptedInit
        {
            // Chooses between the capture and render attempt flags by the device's data flow.
            // Because the uninitialize methods clear these flags, the property reads false again
            // after UnInitializeWaves.
            get
            {
                if (m_device.DataFlow == EDataFlow.eCapture)
                {
                    return m_wavesHandles.bHasAttemptedCaptureInit;
                }
                else
                {
                    return m_wavesHandles.bHasAttemptedRenderInit;
                }
            }
        }

        public EDataFlow DataFlow
        {
            get
            {
                return m_device.DataFlow;
            }
        }







        //
        // LYNC stuff
        //
        // set per Waves suggestion
        public unsafe void UpdateLyncState(bool bUpdateAllOutputModes, bool bLyncEnable)
        {
            // The Lync® State is controlled by bit 6 (0x00000040) of: WavesFX_Preset_GetType(WAVESFXdb, -1, -1)
            // The Lync® State should be set only for the TORRITIX presets(Music = 1, Movie = 2, Game = 3). 
            // These are the output modes "0x1", "0x2", "0x3"
            // By default, the Lync® State is OFF.
            int iWavesType = 0;
            int iLyncState = bLyncEnable ? 1 : 0;
            // Reads the template word at output and sound mode -1 from WAVESFXdvr (bIsDb is
            // false). The result is not checked, so if the library writes nothing, iWavesType
            // stays 0 and only the 0x40 decision below is written out.
            WavesPreset_GetTypeTorritix(false, -1, -1, (uint*)&iWavesType);
            iWavesType &= ~(0x00000040);
            // Worked example: a read word of 0x25 with bLyncEnable true is unchanged by clearing
            // 0x40, and ORing in 1 << 6 gives 0x65. With bLyncEnable false the result stays 0x25.
            iWavesType |= (iLyncState << 6);

            // When bUpdateAllOutputModes is false, start and stop both stay -1. The outer loop
            // then runs exactly once, with output mode -1, for each sound mode.
            int iStart = -1;
            int iStop = -1;

            if (bUpdateAllOutputModes)
            {
                // torritix presets output mode is 0,1,2
                iStart = 0;
                // Example: with m_iWavesOutputModeCount at 3 the loop covers modes 0, 1 and 2.
                // With a count of 0, iStop is -1 while iStart is 0, and nothing is written.
                iStop = m_iWavesOutputModeCount - 1;
            }

            for (int loopA = iStart; loopA <= iStop; loopA++)
            {
                // Every output and sound pair in range gets the same word. Any per-mode
                // differences in the other type bits are replaced by the bits read from mode -1.
                for (int loopB = 0; loopB < m_iWavesSoundModeCount_MA; loopB++)
                {
                    WavesPreset_SetTypeTorritix(false, loopA, loopB, (uint)iWavesType);
                }
            }

        }





        //
        // SUB PRESET
        //

        public unsafe void UpdateSubPresets(bool bUpdateAllOutputModes,
                                    // maxx audio 
                                    bool bMaxxAudioEnable,
                                    bool bMaxxVolumeEnable,
                                    bool bWavesLevelerEnable, eWavesSubtypes wavesLevelerMode)
        {
            int iWavesType = 0;
            // Same template read as UpdateLyncState, from WAVESFXdvr at mode -1. The two methods
            // write the same word, which is why each one keeps the other's bits and changes only
            // its own.
            WavesPreset_GetTypeTorritix(false, -1, -1, (uint*)&iWavesType);

            // The mask 0x60 keeps the user EQ and Lync bits (0x20 and 0x40) and clears the sub
            // bits. Example: 0x65 becomes 0x60 before the new sub bits are ORed in.
            const int iWavesBitMask = 0x60;

            // clear the sub bits
            iWavesType &= iWavesBitMask;

            // set the sub types
            if (!bMaxxAudioEnable)
            {
                // When bMaxxAudioEnable is false, only 0x1 is set and the volume and leveler flags
                // are not consulted.
                iWavesType |= 0x1;
            }
            else
            {
                if (!bMaxxVolumeEnable)
                {
                    iWavesType |= 0x2;
                }
                if (!bWavesLevelerEnable)
                {
                    iWavesType |= 0x4;
                }
                else
                {
                    // The leveler mode enum value is ORed in as raw bits. Any bit in it that
                    // overlaps 0x20 or 0x40 would also set those kept bits. Worked example: read
                    // 0x61, masked to 0x60; enabled, with volume off and leveler off, gives 0x60 |
                    // 0x2 | 0x4 = 0x66.
                    iWavesType |= (int)wavesLevelerMode;
                }
            }

            // Same range rule as UpdateLyncState: output mode -1 alone, unless every counted
            // output mode is requested.
            int iStart = -1;
            int iStop = -1;

            if (bUpdateAllOutputModes)
            {
                // torritix presets output mode is 0,1,2
                iStart = 0;
                iStop = m_iWavesOutputModeCount - 1;
            }

            // then there are m_iWavesSoundModeCount_MA total SoundModes
            // in torritix eqMA3 there are three output modes (just dupes now)
            for (int loopA = iStart; loopA <= iStop; loopA++)
            {
                for (int loopB = 0; loopB < m_iWavesSoundModeCount_MA; loopB++)
                {
                    // Written through WAVESFXdvr for each output mode in range and each of
                    // m_iWavesSoundModeCount_MA sound modes. A sound-mode count of 0 writes
                    // nothing, even for mode -1.
                    WavesPreset_SetTypeTorritix(false, loopA, loopB, (uint)iWavesType);
                }
            }
        }


        /// <summary>
        /// Does for the capture DVR-MVP engine what UpdateSubPresets does for render. Every read
        /// and write here goes through the _gen path with WAVESEP_DVRMVP, so on a render endpoint,
        /// where that handle is zero, nothing reaches the library.
        /// </summary>
        public unsafe void UpdateMVPSubPresets(bool bUpdateAllOutputModes,
                            // mvp
                            bool bMAXXVoiceProMicEnable,
                            bool bMAXXVoiceProMicBeamEnable,
                            eWavesMVPSubtypes theMvpSubType)
        {


            int iWavesType = 0;
            // If the DVR-MVP handle is zero, the _gen read returns false without calling the
            // library, and iWavesType keeps its initial 0.
            WavesPreset_GetType_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, -1, -1, (uint*)&iWavesType);

            const int iWavesBitMask = 0x2;
            // Only the Lync bit 0x2 is kept; the other bits are cleared before the new bits are
            // applied.
            iWavesType &= iWavesBitMask;

            // set the sub types
            if (!bMAXXVoiceProMicEnable)
            {
                // With the microphone disabled, only 0x1 is set. With it enabled and beamforming
                // off, only the kept 0x2 bit remains. Example: a read of 0x7 masks to 0x2, and mic
                // on with beam on then ORs in the theMvpSubType value.
                iWavesType |= 0x1;
            }
            else if (bMAXXVoiceProMicBeamEnable)
            {
                iWavesType |= (int)theMvpSubType;
            }

            int iStart = -1;
            int iStop = -1;

            if (bUpdateAllOutputModes)
            {
                // torritix presets output mode is 0,1,2
                iStart = 0;
                // Output modes are counted on the DVR-MVP handle that this loop writes.
                int iOutputModeCount = 0;
                // Passes null for the sound count because only the output count is needed here. If
                // the handle is zero the count stays 0, iStop becomes -1, and the loop writes
                // nothing.
                WavesPreset_GetCount_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, &iOutputModeCount, null);
                iStop = iOutputModeCount - 1;
            }

            // then there are m_iWavesSoundModeCount_MVP total SoundModes
            // in torritix eqMA3 there are three output modes (just dupes now)
            for (int loopA = iStart; loopA <= iStop; loopA++)
            {
                // The sound modes come from m_iWavesSoundModeCount_MVP, which was read once at
                // construction from this same handle.
                for (int loopB = 0; loopB < m_iWavesSoundModeCount_MVP; loopB++)
                {
                    WavesPreset_SetType_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, loopA, loopB, (uint)iWavesType);
                }
            }

        }



        //
        //
        // UPDATE THE MULTITUDE OF DIFFERENT POSSIBLE SUBTYPES (for both mvp and ma)
        //
        //
        public void UpdateParameter(eWavesParams wavesCommand, int iValue,
                                // mvp
                                bool bMAXXVoiceProMicEnable,
                                bool bMAXXVoiceProMicBeamEnable,
                                eWavesMVPSubtypes theMvpSubType,
                                // maxx audio 
                                bool bMaxxAudioEnable,
                                bool bMaxxVolumeEnable,
                                bool bWavesLevelerEnable,
                                eWavesSubtypes wavesLevelerMode)
        {
            // The command is switched on as a raw int, so the mic commands, which are
            // eWavesMVPParams values, share the switch with the eWavesParams ones. Unlisted values
            // fall to the default case and do nothing.
            int iCommand = (int)wavesCommand;

            // Because both enums share one switch, the compiler rejects a new case whose int value
            // equals any label already here from either enum. Values have to stay distinct across
            // eWavesParams and eWavesMVPParams.
            switch (iCommand)
            {
                case (int)eWavesParams.PARAM_BASS_ON:
                    // Each Torritix case writes one parameter id through WAVESFXdvr with output
                    // and sound mode -1, and iValue is widened to the Double the import takes. The
                    // case label is the only place in this class that links a command to its id.
                    WavesPreset_SetParameterTorritix(false, 6, iValue, -1, -1);
                    break;

                case (int)eWavesParams.PARAM_TREBLE_ON:
                    WavesPreset_SetParameterTorritix(false, 9, iValue, -1, -1);
                    break;

                case (int)eWavesParams.PARAM_STEREO_ON:
                // Two commands fall through to parameter id 13, so either one sets the same value.
                case (int)eWavesParams.PARAM_MAXX_SPACE_ON:
                    WavesPreset_SetParameterTorritix(false, 13, iValue, -1, -1);
                    break;

                case (int)eWavesParams.PARAM_DIALOG_ON:
                    WavesPreset_SetParameterTorritix(false, 150, iValue, -1, -1);
                    break;

                case (int)eWavesParams.PARAM_BASS_LEVEL:
                    WavesPreset_SetParameterTorritix(false, 4, iValue, -1, -1);
                    break;

                case (int)eWavesParams.PARAM_BASS_BOOST_ON:
                    WavesPreset_SetParameterTorritix(false, 286, iValue, -1, -1);
                    break;

                case (int)eWavesParams.PARAM_MAXX_DIALOG_LEVEL:
                    WavesPreset_SetParameterTorritix(false, 151, iValue, -1, -1);
                    break;

                case (int)eWavesParams.PARAM_EQ_ON:
                    // Unlike the other render cases, this one uses the non-preset
                    // WavesFX_SetParameter on WAVESFXdvreq through the _gen path. It carries no
                    // output or sound mode and does nothing if that handle is zero. On render,
                    // WAVESFXdvreq is the same object as WAVESFXdvr.
                    SetWavesParameter_gen((int)WavesLSEndpointType.WAVESEP_DVEQ, 39, iValue);
                    break;



                //
                // MAXX VOICE MIC PARAMS
                //
                case (int)eWavesMVPParams.MVAP_CNS_ENVIRONMENT_ACTIVE:
                    // The microphone cases use the enum value itself as the parameter id and write
                    // at mode -1 on the DVR-MVP handle. The _gen call skips the write when that
                    // handle is zero, as it is on a render endpoint.
                    WavesPreset_SetParameter_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, (uint)eWavesMVPParams.MVAP_CNS_ENVIRONMENT_ACTIVE,
                        iValue, -1, -1);

                    break;

                case (int)eWavesMVPParams.MVAP_BEAMFORMING_ACTIVE:
                    WavesPreset_SetParameter_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, (uint)eWavesMVPParams.MVAP_BEAMFORMING_ACTIVE,
                        iValue, -1, -1);

                    break;

                case (int)eWavesMVPParams.MVAP_CNS_THRESHOLD:
                    WavesPreset_SetParameter_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, (uint)eWavesMVPParams.MVAP_CNS_THRESHOLD,
                        iValue, -1, -1);

                    break;

                case (int)eWavesMVPParams.MVAP_AEC_ACTIVE:
                    WavesPreset_SetParameter_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, (uint)eWavesMVPParams.MVAP_AEC_ACTIVE,
                        iValue, -1, -1);

                    break;

                case (int)eWavesMVPParams.MVAP_DEESSER_ACTIVE:
                    WavesPreset_SetParameter_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, (uint)eWavesMVPParams.MVAP_DEESSER_ACTIVE,
                        iValue, -1, -1);

                    break;

 

                //
                // MAXAUDIO
                //
                case (int)eWavesParams.PARAM_MAXXAUDIO_ON:
                    // No parameter is written, and iValue is ignored. The on/off state arrives
                    // through bMaxxAudioEnable, and the type word is rebuilt for every counted
                    // output mode rather than for mode -1 only.
                    UpdateSubPresets(true, bMaxxAudioEnable, bMaxxVolumeEnable, bWavesLevelerEnable, wavesLevelerMode);
                    break;


                case (int)eWavesParams.PARAM_VOLUME_ON:
                    // The parameter write comes first and the type-word rebuild second. The
                    // rebuild reads the flags passed in, not iValue, so callers have to pass flags
                    // that already reflect the new state.
                    WavesPreset_SetParameterTorritix(false, 20, iValue, -1, -1);
                    UpdateSubPresets(false, bMaxxAudioEnable, bMaxxVolumeEnable, bWavesLevelerEnable, wavesLevelerMode);
                    break;

                case (int)eWavesParams.PARAM_LEVELER_ON:
                    WavesPreset_SetParameterTorritix(false, 153, iValue, -1, -1);
                    UpdateSubPresets(false, bMaxxAudioEnable, bMaxxVolumeEnable, bWavesLevelerEnable, wavesLevelerMode);
                    break;

                case (int)eWavesParams.PARAM_LEVELER_TYPE_NORMAL:
                    // The leveler type cases ignore iValue and write a fixed 0.0 or 1.0 to
                    // parameter id 26. They then rebuild the type word at mode -1 from
                    // wavesLevelerMode.
                    WavesPreset_SetParameterTorritix(false, 26, 0.0, -1, -1);
                    UpdateSubPresets(false, bMaxxAudioEnable, bMaxxVolumeEnable, bWavesLevelerEnable, wavesLevelerMode);
                    break;

                case (int)eWavesParams.PARAM_LEVELER_TYPE_MIDNIGHT:
                    WavesPreset_SetParameterTorritix(false, 26, 1.0, -1, -1);
                    UpdateSubPresets(false, bMaxxAudioEnable, bMaxxVolumeEnable, bWavesLevelerEnable, wavesLevelerMode);
                    break;





                //
                // MVP
                //
                case (int)eWavesMVPParams.MVAP_MAIN_ACTIVE:
                    // Like PARAM_MAXXAUDIO_ON, this only rebuilds the sub-type word, here across
                    // every output mode counted on the DVR-MVP handle. iValue is not used.
                    UpdateMVPSubPresets(true, bMAXXVoiceProMicEnable, bMAXXVoiceProMicBeamEnable, theMvpSubType);
                    break;

                case (int)eWavesMVPParams.MVAP_BEAMFORMING_SELECT:

                    WavesPreset_SetParameter_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, (uint)eWavesMVPParams.MVAP_BEAMFORMING_SELECT,
                                iValue, -1, -1);

                    // The beam selection is written first. The word is then rebuilt for mode -1
                    // only, from the theMvpSubType passed in.
                    UpdateMVPSubPresets(false, bMAXXVoiceProMicEnable, bMAXXVoiceProMicBeamEnable, theMvpSubType);
                    break;


                // Any other value from either enum is ignored without an error, and the method has
                // no return value to report it.
                default:
                    break;
            }
        }


        /// <summary>
        /// Counts output modes on WAVESFXdb (bIsDb true) and passes null for the sound count. The
        /// update loops use this count to write through WAVESFXdvr.
        /// </summary>
        private unsafe int CalcOutputModeNumber()
        {
            int iTotalNumberOutputMode = 0;

            // iTotalNumberOutputMode starts at 0 and stays 0 if the library does not write it. The
            // all-modes loops then write nothing.
            WavesPreset_GetCountTorritix(true, &iTotalNumberOutputMode, null);

            return iTotalNumberOutputMode;
        }


        //
        // generic interfaces not efined by WavesElLib
        //
        public Boolean IsWavesConnectionActive()
        {
            // Queries only the WAVESFXdvr handle. Capture initialization never assigns that field,
            // so on a capture endpoint the library receives IntPtr.Zero.
            Boolean bRet = false;
            if (m_bIs64BitOS)
            {
                bRet = WavesFX_IsConnectionActive_64(m_wavesHandles.WAVESFXdvr);
            }
            else
            {
                bRet = WavesFX_IsConnectionActive(m_wavesHandles.WAVESFXdvr);
            }

            return bRet;
        }



        /////// ALL THE WAVES INTERFACAE IS BELOW
        //
        // get & set type (the preset in ma4)
        //
        public Boolean WavesPreset_SetTypeTorritix(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode, uint uiType)
        {
            // Torritix family pattern: bIsDb selects WAVESFXdb, otherwise WAVESFXdvr, and the
            // bitness flag selects the import. No zero test is made, so a handle that never opened
            // is passed as IntPtr.Zero, and the native result is returned as is.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetType_64(m_wavesHandles.WAVESFXdb, iWavesOutputMode, iWavesSoundMode, uiType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetType(m_wavesHandles.WAVESFXdb, iWavesOutputMode, iWavesSoundMode, uiType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetType_64(m_wavesHandles.WAVESFXdvr, iWavesOutputMode, iWavesSoundMode, uiType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetType(m_wavesHandles.WAVESFXdvr, iWavesOutputMode, iWavesSoundMode, uiType);
                }
            }

            return bRet;
        }


        /// <summary>
        /// EQ family pattern: bIsDb selects WAVESFXeq, otherwise WAVESFXdvreq. On render that is
        /// the same object as WAVESFXdvr, so SetTypeEQ(false, ...) and SetTypeTorritix(false, ...)
        /// reach one engine.
        /// </summary>
        public Boolean WavesPreset_SetTypeEQ(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode, uint uiType)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetType_64(m_wavesHandles.WAVESFXeq, iWavesOutputMode, iWavesSoundMode, uiType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetType(m_wavesHandles.WAVESFXeq, iWavesOutputMode, iWavesSoundMode, uiType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetType_64(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode, iWavesSoundMode, uiType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetType(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode, iWavesSoundMode, uiType);
                }
            }

            return bRet;
        }


        public Boolean WavesPreset_SetType_gen(int iWavesFxId, int iWavesOutputMode, int iWavesSoundMode, uint uiType)
        {
            Boolean bRet = false;
            // _gen methods map an endpoint id to a handle and return false without calling the
            // engine when that handle is zero. The named Torritix and EQ methods make no such
            // check.
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            // GetWAVESFXPointer sends unknown ids to WAVESFXdvr, so a wrong id still writes
            // through the render handle when that handle is open.
            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetType_64(pEffect, iWavesOutputMode, iWavesSoundMode, uiType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetType(pEffect, iWavesOutputMode, iWavesSoundMode, uiType);
                }
            }

            return bRet;
        }


        /// <summary>
        /// pnType has to point at one writable uint. The callers in this class pass the address of
        /// a local int cast to uint*, which works because both types are 4 bytes.
        /// </summary>
        public unsafe Boolean WavesPreset_GetTypeTorritix(bool bIsDb, int nOutputMode, int nSoundMode, uint* pnType)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetType_64(m_wavesHandles.WAVESFXdb, nOutputMode, nSoundMode, pnType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetType(m_wavesHandles.WAVESFXdb, nOutputMode, nSoundMode, pnType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetType_64(m_wavesHandles.WAVESFXdvr, nOutputMode, nSoundMode, pnType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetType(m_wavesHandles.WAVESFXdvr, nOutputMode, nSoundMode, pnType);
                }
            }

            return bRet;
        }



        /// <summary>
        /// On a zero handle, *pnType is left untouched and false is returned, so callers keep
        /// whatever value they stored there beforehand.
        /// </summary>
        public unsafe Boolean WavesPreset_GetType_gen(int iWavesFxId, int nOutputMode, int nSoundMode, uint* pnType)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetType_64(pEffect, nOutputMode, nSoundMode, pnType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetType(pEffect, nOutputMode, nSoundMode, pnType);
                }
            }

            return bRet;
        }




        /// <summary>
        /// Reports the active output and sound mode of WAVESFXdb or WAVESFXdvr through the two
        /// pointers. Both are handed to the library as given.
        /// </summary>
        public unsafe Boolean WavesPreset_GetActiveTorritix(bool bIsDb, int* piWavesOutputMode, int* piWavesSoundMode)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetActive_64(m_wavesHandles.WAVESFXdb, piWavesOutputMode, piWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetActive(m_wavesHandles.WAVESFXdb, piWavesOutputMode, piWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetActive_64(m_wavesHandles.WAVESFXdvr, piWavesOutputMode, piWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetActive(m_wavesHandles.WAVESFXdvr, piWavesOutputMode, piWavesSoundMode);
                }
            }

            return bRet;
        }

        /// <summary>
        /// EQ counterpart on WAVESFXeq or WAVESFXdvreq, with the same pointer contract as the
        /// Torritix version.
        /// </summary>
        public unsafe Boolean WavesPreset_GetActiveEQ(bool bIsDb, int* piWavesOutputMode, int* piWavesSoundMode)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetActive_64(m_wavesHandles.WAVESFXeq, piWavesOutputMode, piWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetActive(m_wavesHandles.WAVESFXeq, piWavesOutputMode, piWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetActive_64(m_wavesHandles.WAVESFXdvreq, piWavesOutputMode, piWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetActive(m_wavesHandles.WAVESFXdvreq, piWavesOutputMode, piWavesSoundMode);
                }
            }

            return bRet;
        }


        /// <summary>
        /// When the mapped handle is zero, neither pointer is written and false is returned.
        /// </summary>
        public unsafe Boolean WavesPreset_GetActive_gen(int iWavesFxId, int* piWavesOutputMode, int* piWavesSoundMode)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetActive_64(pEffect, piWavesOutputMode, piWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetActive(pEffect, piWavesOutputMode, piWavesSoundMode);
                }
            }

            return bRet;
        }


        /// <summary>
        /// Makes an output and sound mode pair active on the chosen handle. The caller's values are
        /// forwarded unchanged, with no default of -1 applied here.
        /// </summary>
        public Boolean WavesPreset_SetActiveTorritix(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetActive_64(m_wavesHandles.WAVESFXdb, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetActive(m_wavesHandles.WAVESFXdb, iWavesOutputMode, iWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetActive_64(m_wavesHandles.WAVESFXdvr, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetActive(m_wavesHandles.WAVESFXdvr, iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }

        /// <summary>
        /// EQ counterpart on WAVESFXeq or WAVESFXdvreq. Non-Db calls on render change the same
        /// engine as SetActiveTorritix(false, ...).
        /// </summary>
        public Boolean WavesPreset_SetActiveEQ(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetActive_64(m_wavesHandles.WAVESFXeq, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetActive(m_wavesHandles.WAVESFXeq, iWavesOutputMode, iWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetActive_64(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetActive(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }


        /// <summary>
        /// Returns false without calling the library when the id maps to a zero handle.
        /// </summary>
        public Boolean WavesPreset_SetActive_gen(int iWavesFxId, int iWavesOutputMode, int iWavesSoundMode)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetActive_64(pEffect, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetActive(pEffect, iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }





        /// <summary>
        /// The callers in this class, InitializeMemberVars and CalcOutputModeNumber, pass null for
        /// the count they do not need, so either pointer can arrive as null here.
        /// </summary>
        public unsafe Boolean WavesPreset_GetCountTorritix(bool bIsDb, int* piOutputModeCount, int* piSoundModeCount)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetCount_64(m_wavesHandles.WAVESFXdb, piOutputModeCount, piSoundModeCount);
                }
                else
                {
                    bRet = WavesFX_Preset_GetCount(m_wavesHandles.WAVESFXdb, piOutputModeCount, piSoundModeCount);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetCount_64(m_wavesHandles.WAVESFXdvr, piOutputModeCount, piSoundModeCount);
                }
                else
                {
                    bRet = WavesFX_Preset_GetCount(m_wavesHandles.WAVESFXdvr, piOutputModeCount, piSoundModeCount);
                }
            }

            return bRet;
        }

        /// <summary>
        /// EQ counterpart on WAVESFXeq or WAVESFXdvreq. It is not used for the loop counts, which
        /// come from the Torritix handles.
        /// </summary>
        public unsafe Boolean WavesPreset_GetCountEQ(bool bIsDb, int* piOutputModeCount, int* piSoundModeCount)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetCount_64(m_wavesHandles.WAVESFXeq, piOutputModeCount, piSoundModeCount);
                }
                else
                {
                    bRet = WavesFX_Preset_GetCount(m_wavesHandles.WAVESFXeq, piOutputModeCount, piSoundModeCount);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetCount_64(m_wavesHandles.WAVESFXdvreq,
                        piOutputModeCount, piSoundModeCount);
                }
                else
                {
                    bRet = WavesFX_Preset_GetCount(m_wavesHandles.WAVESFXdvreq,
                        piOutputModeCount, piSoundModeCount);
                }
            }

            return bRet;
        }


        /// <summary>
        /// UpdateMVPSubPresets and InitializeMemberVars call this with WAVESEP_DVRMVP. On a zero
        /// handle the counts stay as the caller set them, which is 0 in both callers.
        /// </summary>
        public unsafe Boolean WavesPreset_GetCount_gen(int iWavesFxId, int* piOutputModeCount,
            int* piSoundModeCount)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetCount_64(pEffect, piOutputModeCount, piSoundModeCount);
                }
                else
                {
                    bRet = WavesFX_Preset_GetCount(pEffect, piOutputModeCount, piSoundModeCount);
                }
            }

            return bRet;
        }



        //
        // WAVESDELL & EQA
        //


        public Boolean WavesPreset_SetParameterTorritix(bool bIsDb, uint uiWavesParameter, Double dWavesValue,
                            int iWavesOutputMode, int iWavesSoundMode)
        {
            // Preset-scoped write: the value is stored for the given output and sound mode.
            // UpdateParameter calls this with bIsDb false and -1 for both modes.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParameter_64(m_wavesHandles.WAVESFXdb, uiWavesParameter,
                        dWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParameter(m_wavesHandles.WAVESFXdb, uiWavesParameter,
                        dWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParameter_64(m_wavesHandles.WAVESFXdvr, 
                        uiWavesParameter, dWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParameter(m_wavesHandles.WAVESFXdvr, 
                        uiWavesParameter, dWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }


        /// <summary>
        /// EQ counterpart. Unlike SetWavesParameterEQ, both branches here use the preset-scoped
        /// import, so the modes are honored on WAVESFXdvreq too.
        /// </summary>
        public Boolean WavesPreset_SetParameterEQ(bool bIsDb, uint uiWavesParameter, Double dWavesValue,
                            int iWavesOutputMode, int iWavesSoundMode)
        {
            Boolean bRet = false;

            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParameter_64(m_wavesHandles.WAVESFXeq, uiWavesParameter,
                        dWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParameter(m_wavesHandles.WAVESFXeq, uiWavesParameter,
                        dWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParameter_64(m_wavesHandles.WAVESFXdvreq, uiWavesParameter,
                        dWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParameter(m_wavesHandles.WAVESFXdvreq, uiWavesParameter,
                        dWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }


        /// <summary>
        /// Used by the microphone cases of UpdateParameter with WAVESEP_DVRMVP, so those writes are
        /// skipped on render endpoints.
        /// </summary>
        public Boolean WavesPreset_SetParameter_gen(int iWavesFxId, uint uiWavesParameter, Double dWavesValue,
                            int iWavesOutputMode, int iWavesSoundMode)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParameter_64(pEffect, uiWavesParameter, dWavesValue,
                        iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParameter(pEffect, uiWavesParameter, dWavesValue,
                        iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }


        // get params
        public unsafe Boolean WavesPreset_GetParameterTorritix(bool bIsDb, uint uiWavesParameter, Double* pdWavesValue,
                            int iWavesOutputMode, int iWavesSoundMode)
        {
            // pdWavesValue has to address one writable Double. This read is preset-scoped, unlike
            // GetWavesParameterTorritix, which uses the plain WavesFX_GetParameter import without
            // modes.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParameter_64(m_wavesHandles.WAVESFXdb, uiWavesParameter,
                         pdWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParameter(m_wavesHandles.WAVESFXdb, uiWavesParameter,
                         pdWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParameter_64(m_wavesHandles.WAVESFXdvr, uiWavesParameter,
                         pdWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParameter(m_wavesHandles.WAVESFXdvr, uiWavesParameter,
                         pdWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }


        /// <summary>
        /// EQ counterpart on WAVESFXeq or WAVESFXdvreq, with the same pointer contract.
        /// </summary>
        public unsafe Boolean WavesPreset_GetParameterEQ(bool bIsDb, uint uiWavesParameter, Double* pdWavesValue,
                            int iWavesOutputMode, int iWavesSoundMode)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParameter_64(m_wavesHandles.WAVESFXeq, uiWavesParameter,
                         pdWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParameter(m_wavesHandles.WAVESFXeq, uiWavesParameter,
                         pdWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParameter_64(m_wavesHandles.WAVESFXdvreq, uiWavesParameter,
                         pdWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParameter(m_wavesHandles.WAVESFXdvreq, uiWavesParameter,
                         pdWavesValue, iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }

        /// <summary>
        /// On a zero handle, *pdWavesValue is left untouched and false is returned.
        /// </summary>
        public unsafe Boolean WavesPreset_GetParameter_gen(int iWavesFxId, uint uiWavesParameter, Double* pdWavesValue,
                            int iWavesOutputMode, int iWavesSoundMode)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParameter_64(pEffect, uiWavesParameter, pdWavesValue,
                        iWavesOutputMode, iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParameter(pEffect, uiWavesParameter, pdWavesValue,
                        iWavesOutputMode, iWavesSoundMode);
                }
            }

            return bRet;
        }


        // PARAM ARRAYS

        public Boolean WavesPreset_SetParametersArrayTorritix(bool bIsDb, uint[] uiArrayIndex, Double[] dData, uint nCount,
            int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            // uiArrayIndex and dData are pinned and passed as native arrays. nCount tells the
            // library how many entries to use, so it should not exceed either array's length; the
            // arrays are not compared against it here.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParametersArray_64(m_wavesHandles.WAVESFXdb, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParametersArray(m_wavesHandles.WAVESFXdb, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParametersArray_64(m_wavesHandles.WAVESFXdvr, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParametersArray(m_wavesHandles.WAVESFXdvr, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
            }

            return bRet;
        }


        /// <summary>
        /// EQ counterpart. nType and both modes are forwarded unchanged on both branches.
        /// </summary>
        public Boolean WavesPreset_SetParametersArrayEQ(bool bIsDb, uint[] uiArrayIndex, Double[] dData, uint nCount,
            int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParametersArray_64(m_wavesHandles.WAVESFXeq, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParametersArray(m_wavesHandles.WAVESFXeq, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParametersArray_64(m_wavesHandles.WAVESFXdvreq, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParametersArray(m_wavesHandles.WAVESFXdvreq, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
            }

            return bRet;
        }


        /// <summary>
        /// _gen counterpart. Nothing is sent when the id maps to a zero handle.
        /// </summary>
        public Boolean WavesPreset_SetParametersArray_gen(int iWavesFxId, uint[] uiArrayIndex, Double[] dData,
            uint nCount, int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParametersArray_64(pEffect, uiArrayIndex, dData, nCount,
                    iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParametersArray(pEffect, uiArrayIndex, dData, nCount,
                    iWavesOutputMode, iWavesSoundMode, nType);
                }
            }

            return bRet;
        }


        /// <summary>
        /// dData is the output array. As a blittable Double[] it is pinned for the call, so values
        /// the library writes land directly in the caller's array.
        /// </summary>
        public Boolean WavesPreset_GetParametersArrayTorritix(bool bIsDb, uint[] uiArrayIndex, Double[] dData, uint nCount,
            int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;

            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParametersArray_64(m_wavesHandles.WAVESFXdb, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParametersArray(m_wavesHandles.WAVESFXdb, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParametersArray_64(m_wavesHandles.WAVESFXdvr, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParametersArray(m_wavesHandles.WAVESFXdvr, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
            }

            return bRet;
        }


        /// <summary>
        /// When bIsDb is true this is the same preset-scoped read as the Torritix version, on
        /// WAVESFXeq.
        /// </summary>
        public Boolean WavesPreset_GetParametersArrayEQ(bool bIsDb, uint[] uiArrayIndex, Double[] dData, uint nCount,
            int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParametersArray_64(m_wavesHandles.WAVESFXeq, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParametersArray(m_wavesHandles.WAVESFXeq, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
            }
            else
            {
                // The non-Db branch calls the plain WavesFX_GetParametersArray, which has no
                // output mode, sound mode or type arguments. iWavesOutputMode, iWavesSoundMode and
                // nType have no effect on this path.
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_GetParametersArray_64(m_wavesHandles.WAVESFXdvreq, uiArrayIndex, dData, nCount);
                }
                else
                {
                    bRet = WavesFX_GetParametersArray(m_wavesHandles.WAVESFXdvreq, uiArrayIndex, dData, nCount);
                }
            }

            return bRet;
        }

        /// <summary>
        /// _gen counterpart. It uses the preset-scoped import on every handle it reaches.
        /// </summary>
        public Boolean WavesPreset_GetParametersArray_gen(int iWavesFxId, uint[] uiArrayIndex, Double[] dData, uint nCount,
            int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetParametersArray_64(pEffect, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetParametersArray(pEffect, uiArrayIndex, dData, nCount,
                        iWavesOutputMode, iWavesSoundMode, nType);
                }
            }

            return bRet;
        }

        // GET AND SET WAVES NAMES

        public Boolean WavesPreset_GetNameEQMA3(byte[] szName, int nBufferSize, int nOutputMode, int nSoundMode,
            uint nType)
        {

            // Has no bIsDb switch and always reads WAVESFXeq. The library fills szName in place
            // with nBufferSize as its length, so that length should not exceed szName.Length.
            Boolean bRet = false;
            if (m_bIs64BitOS)
            {
                bRet = WavesFX_Preset_GetName_64(m_wavesHandles.WAVESFXeq, szName, nBufferSize, nOutputMode,
                    nSoundMode, nType);
            }
            else
            {
                bRet = WavesFX_Preset_GetName(m_wavesHandles.WAVESFXeq, szName, nBufferSize, nOutputMode,
                    nSoundMode, nType);
            }

            return bRet;
        }


        // GET NAME
        public Boolean WavesPreset_GetNameTorritix(bool bIsDb, byte[] szName, int nBufferSize, int nOutputMode,
                        int nSoundMode, uint nType)
        {
            // Narrow-character variant: the library fills the byte[] in place, and the caller
            // decodes the bytes. Same length rule as WavesPreset_GetNameEQMA3.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetName_64(m_wavesHandles.WAVESFXdb, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetName(m_wavesHandles.WAVESFXdb, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetName_64(m_wavesHandles.WAVESFXdvr, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetName(m_wavesHandles.WAVESFXdvr, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
            }

            return bRet;
        }


        // GET NAME UNICODE
        public Boolean WavesPreset_GetNameWTorritix(bool bIsDb, StringBuilder szName, int nBufferSize, int nOutputMode,
                                int nSoundMode, uint nType)
        {
            // The marshaller sizes the native buffer from the StringBuilder's capacity, so
            // nBufferSize should not exceed szName.Capacity.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetNameW_64(m_wavesHandles.WAVESFXdb, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetNameW(m_wavesHandles.WAVESFXdb, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetNameW_64(m_wavesHandles.WAVESFXdvr, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetNameW(m_wavesHandles.WAVESFXdvr, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
            }

            return bRet;
        }


        /// <summary>
        /// EQ counterpart of GetNameWTorritix, with the same capacity rule.
        /// </summary>
        public Boolean WavesPreset_GetNameWEQ(bool bIsDb, StringBuilder szName, int nBufferSize, int nOutputMode,
                                int nSoundMode, uint nType)
        {
            Boolean bRet = false;

            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetNameW_64(m_wavesHandles.WAVESFXeq, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetNameW(m_wavesHandles.WAVESFXeq, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetNameW_64(m_wavesHandles.WAVESFXdvreq, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetNameW(m_wavesHandles.WAVESFXdvreq, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Leaves szName unchanged and returns false when the id maps to a zero handle.
        /// </summary>
        public Boolean WavesPreset_GetNameW_gen(int iWavesFxId, StringBuilder szName, int nBufferSize, int nOutputMode,
                                int nSoundMode, uint nType)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_GetNameW_64(pEffect, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_GetNameW(pEffect, szName, nBufferSize, nOutputMode,
                        nSoundMode, nType);
                }
            }

            return bRet;
        }




        // SET NAME

        // SET NAME UNICODE
        public Boolean WavesPreset_SetNameWTorritix(bool bIsDb, String szName, int nOutputMode,
                                int nSoundMode, uint nType)
        {
            // szName is sent as UTF-16 because of the LPWStr attribute on the import. The path and
            // tag strings elsewhere use DllImport's default ANSI string marshalling instead.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetNameW_64(m_wavesHandles.WAVESFXdb, szName, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetNameW(m_wavesHandles.WAVESFXdb, szName, nOutputMode,
                        nSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetNameW_64(m_wavesHandles.WAVESFXdvr, szName, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetNameW(m_wavesHandles.WAVESFXdvr, szName, nOutputMode,
                        nSoundMode, nType);
                }
            }

            return bRet;
        }


        /// <summary>
        /// EQ counterpart on WAVESFXeq or WAVESFXdvreq.
        /// </summary>
        public Boolean WavesPreset_SetNameWEQ(bool bIsDb, String szName, int nOutputMode,
                                int nSoundMode, uint nType)
        {
            Boolean bRet = false;

            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetNameW_64(m_wavesHandles.WAVESFXeq, szName, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetNameW(m_wavesHandles.WAVESFXeq, szName, nOutputMode,
                        nSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetNameW_64(m_wavesHandles.WAVESFXdvreq, szName, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetNameW(m_wavesHandles.WAVESFXdvreq, szName, nOutputMode,
                        nSoundMode, nType);
                }
            }

            return bRet;
        }

        /// <summary>
        /// _gen counterpart. Nothing is renamed when the handle is zero.
        /// </summary>
        public Boolean WavesPreset_SetNameW_gen(int iWavesFxId, String szName, int nOutputMode,
                                int nSoundMode, uint nType)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetNameW_64(pEffect, szName, nOutputMode,
                        nSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_SetNameW(pEffect, szName, nOutputMode,
                        nSoundMode, nType);
                }
            }

            return bRet;
        }



        /// <summary>
        /// Private, non-preset write of iArrayCount parameters at once, with no output or sound
        /// mode. It takes int ids, where the preset array calls take uint ids.
        /// </summary>
        private Boolean SetWavesParametersArrayTorritix(bool bIsDb, int[] iaWavesFeaturesArray, Double[] daWavesFeaturesValues,
                    int iArrayCount)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_SetParametersArray_64(m_wavesHandles.WAVESFXdb, iaWavesFeaturesArray,
                        daWavesFeaturesValues, iArrayCount);
                }
                else
                {
                    bRet = WavesFX_SetParametersArray(m_wavesHandles.WAVESFXdb, iaWavesFeaturesArray,
                        daWavesFeaturesValues, iArrayCount);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_SetParametersArray_64(m_wavesHandles.WAVESFXdvr, iaWavesFeaturesArray,
                        daWavesFeaturesValues, iArrayCount);
                }
                else
                {
                    bRet = WavesFX_SetParametersArray(m_wavesHandles.WAVESFXdvr, iaWavesFeaturesArray,
                        daWavesFeaturesValues, iArrayCount);
                }
            }

            return bRet;
        }

        /// <summary>
        /// The two branches reach different imports. With bIsDb true it does a preset write on
        /// WAVESFXeq that honors nOutputMode and nSoundMode. With false it does a plain write on
        /// WAVESFXdvreq and ignores both modes.
        /// </summary>
        public Boolean SetWavesParameterEQ(bool bIsDb, uint iParameter, Double dValue, int nOutputMode, int nSoundMode)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SetParameter_64(m_wavesHandles.WAVESFXeq, iParameter, dValue, nOutputMode,
                        nSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_SetParameter(m_wavesHandles.WAVESFXeq, iParameter, dValue, nOutputMode,
                        nSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_SetParameter_64(m_wavesHandles.WAVESFXdvreq, iParameter, dValue);
                }
                else
                {
                    bRet = WavesFX_SetParameter(m_wavesHandles.WAVESFXdvreq, iParameter, dValue);
                }
            }

            return bRet;
        }


        /// <summary>
        /// Plain, non-preset write on WAVESFXdb or WAVESFXdvr, with no output or sound mode.
        /// </summary>
        public Boolean SetWavesParameterTorritix(bool bIsDb, uint iWavesFeatureId, Double dWavesFeatureValue)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_SetParameter_64(m_wavesHandles.WAVESFXdb, iWavesFeatureId, dWavesFeatureValue);
                }
                else
                {
                    bRet = WavesFX_SetParameter(m_wavesHandles.WAVESFXdb, iWavesFeatureId, dWavesFeatureValue);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_SetParameter_64(m_wavesHandles.WAVESFXdvr, iWavesFeatureId, dWavesFeatureValue);
                }
                else
                {
                    bRet = WavesFX_SetParameter(m_wavesHandles.WAVESFXdvr, iWavesFeatureId, dWavesFeatureValue);
                }
            }

            return bRet;
        }



        /// <summary>
        /// UpdateParameter's PARAM_EQ_ON case uses this with WAVESEP_DVEQ.
        /// </summary>
        public Boolean SetWavesParameter_gen(int iWavesFxId, uint iWavesFeatureId, Double dWavesFeatureValue)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_SetParameter_64(pEffect, iWavesFeatureId, dWavesFeatureValue);
                }
                else
                {
                    bRet = WavesFX_SetParameter(pEffect, iWavesFeatureId, dWavesFeatureValue);
                }
            }

            return bRet;
        }

        //GetParams

        public Boolean GetWavesParametersArrayEQ(bool bIsDb, uint[] uiaParamsArray, Double[] daValues, uint uiCount)
        {
            // Plain, non-preset read on both branches. uiCount should not exceed either array's
            // length, and the results land in daValues, which is pinned for the call.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_GetParametersArray_64(m_wavesHandles.WAVESFXeq, uiaParamsArray, daValues, uiCount);
                }
                else
                {
                    bRet = WavesFX_GetParametersArray(m_wavesHandles.WAVESFXeq, uiaParamsArray, daValues, uiCount);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_GetParametersArray_64(m_wavesHandles.WAVESFXdvreq, uiaParamsArray, daValues, uiCount);
                }
                else
                {
                    bRet = WavesFX_GetParametersArray(m_wavesHandles.WAVESFXdvreq, uiaParamsArray, daValues, uiCount);
                }
            }

            return bRet;
        }


        /// <summary>
        /// Plain, non-preset read from WAVESFXdb or WAVESFXdvr into one Double at
        /// pdWavesFeatureValue.
        /// </summary>
        public unsafe Boolean GetWavesParameterTorritix(bool bIsDb, uint iWavesFeatureId, Double* pdWavesFeatureValue)
        {

            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_GetParameter_64(m_wavesHandles.WAVESFXdb, iWavesFeatureId, pdWavesFeatureValue);
                }
                else
                {
                    bRet = WavesFX_GetParameter(m_wavesHandles.WAVESFXdb, iWavesFeatureId, pdWavesFeatureValue);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_GetParameter_64(m_wavesHandles.WAVESFXdvr, iWavesFeatureId, pdWavesFeatureValue);
                }
                else
                {
                    bRet = WavesFX_GetParameter(m_wavesHandles.WAVESFXdvr, iWavesFeatureId, pdWavesFeatureValue);
                }
            }

            return bRet;
        }



        /// <summary>
        /// On a zero handle the target is left untouched and false is returned.
        /// </summary>
        public unsafe Boolean GetWavesParameter_gen(int iWavesFxId, uint iWavesFeatureId, Double* pdWavesFeatureValue)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_GetParameter_64(pEffect, iWavesFeatureId, pdWavesFeatureValue);
                }
                else
                {
                    bRet = WavesFX_GetParameter(pEffect, iWavesFeatureId, pdWavesFeatureValue);
                }
            }

            return bRet;
        }





        // save default
        public Boolean WavesPreset_SaveDefaultTorritix(bool bIsDb, String szPresetPath)
        {
            // szPresetPath goes through DllImport's default string marshalling, so it reaches the
            // library as an ANSI string. Characters outside the current code page may not survive
            // that conversion.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SaveDefault_64(m_wavesHandles.WAVESFXdb, szPresetPath);
                }
                else
                {
                    bRet = WavesFX_Preset_SaveDefault(m_wavesHandles.WAVESFXdb, szPresetPath);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SaveDefault_64(m_wavesHandles.WAVESFXdvr, szPresetPath);
                }
                else
                {
                    bRet = WavesFX_Preset_SaveDefault(m_wavesHandles.WAVESFXdvr, szPresetPath);
                }
            }

            return bRet;
        }

        /// <summary>
        /// EQ counterpart, with the same ANSI path marshalling.
        /// </summary>
        public Boolean WavesPreset_SaveDefaultEQ(bool bIsDb, String szPresetPath)
        {
            Boolean bRet = false;

            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SaveDefault_64(m_wavesHandles.WAVESFXeq, szPresetPath);
                }
                else
                {
                    bRet = WavesFX_Preset_SaveDefault(m_wavesHandles.WAVESFXeq, szPresetPath);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SaveDefault_64(m_wavesHandles.WAVESFXdvreq, szPresetPath);
                }
                else
                {
                    bRet = WavesFX_Preset_SaveDefault(m_wavesHandles.WAVESFXdvreq, szPresetPath);
                }
            }

            return bRet;
        }


        /// <summary>
        /// _gen counterpart. Nothing is saved when the id maps to a zero handle.
        /// </summary>
        public Boolean WavesPreset_SaveDefault_gen(int iWavesFxId, String szPresetPath)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_SaveDefault_64(pEffect, szPresetPath);
                }
                else
                {
                    bRet = WavesFX_Preset_SaveDefault(pEffect, szPresetPath);
                }
            }

            return bRet;
        }


        // WavesPreset_Add
        public Boolean WavesPreset_AddTorritix(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            // Adds a preset entry for the given output mode, sound mode and nType on WAVESFXdb or
            // WAVESFXdvr. The values are forwarded unchanged.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Add_64(m_wavesHandles.WAVESFXdb, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Add(m_wavesHandles.WAVESFXdb, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Add_64(m_wavesHandles.WAVESFXdvr, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Add(m_wavesHandles.WAVESFXdvr, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
            }

            return bRet;
        }

        /// <summary>
        /// EQ counterpart on WAVESFXeq or WAVESFXdvreq.
        /// </summary>
        public Boolean WavesPreset_AddEQ(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Add_64(m_wavesHandles.WAVESFXeq, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Add(m_wavesHandles.WAVESFXeq, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Add_64(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Add(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
            }

            return bRet;
        }

        /// <summary>
        /// _gen counterpart. It returns false without a call on a zero handle.
        /// </summary>
        public Boolean WavesPreset_Add_gen(int iWavesFxId, int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Add_64(pEffect, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Add(pEffect, iWavesOutputMode, iWavesSoundMode,
                        nType);
                }
            }

            return bRet;
        }


        // WavesPreset_Delete
        public Boolean WavesPreset_DeleteTorritix(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            // Deletes a preset entry on WAVESFXdb or WAVESFXdvr. The arguments match those of the
            // Add methods.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Delete_64(m_wavesHandles.WAVESFXdb, iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Delete(m_wavesHandles.WAVESFXdb, iWavesOutputMode, iWavesSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Delete_64(m_wavesHandles.WAVESFXdvr, iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Delete(m_wavesHandles.WAVESFXdvr, iWavesOutputMode, iWavesSoundMode, nType);
                }
            }

            return bRet;
        }

        /// <summary>
        /// EQ counterpart on WAVESFXeq or WAVESFXdvreq.
        /// </summary>
        public Boolean WavesPreset_DeleteEQ(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;

            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Delete_64(m_wavesHandles.WAVESFXeq, iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Delete(m_wavesHandles.WAVESFXeq, iWavesOutputMode, iWavesSoundMode, nType);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Delete_64(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Delete(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode, iWavesSoundMode, nType);
                }
            }

            return bRet;
        }

        /// <summary>
        /// _gen counterpart. It returns false without a call on a zero handle.
        /// </summary>
        public Boolean WavesPreset_Delete_gen(int iWavesFxId, int iWavesOutputMode, int iWavesSoundMode, uint nType)
        {
            Boolean bRet = false;
            IntPtr pEffect = GetWAVESFXPointer(iWavesFxId);

            if (IntPtr.Zero != pEffect)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_Delete_64(pEffect, iWavesOutputMode, iWavesSoundMode, nType);
                }
                else
                {
                    bRet = WavesFX_Preset_Delete(pEffect, iWavesOutputMode, iWavesSoundMode, nType);
                }
            }

            return bRet;
        }




        // Revert To Default
        public Boolean WavesPreset_RevertToDefaultEQ(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode)
        {
            // Reverts one output and sound mode on WAVESFXeq or WAVESFXdvreq. There is no nType
            // argument, unlike Add and Delete.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RevertToDefault_64(m_wavesHandles.WAVESFXeq, iWavesOutputMode,
                        iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_RevertToDefault(m_wavesHandles.WAVESFXeq, iWavesOutputMode,
                        iWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RevertToDefault_64(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode,
                        iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_RevertToDefault(m_wavesHandles.WAVESFXdvreq, iWavesOutputMode,
                        iWavesSoundMode);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Torritix counterpart on WAVESFXdb or WAVESFXdvr.
        /// </summary>
        public Boolean WavesPreset_RevertToDefaultTorritix(bool bIsDb, int iWavesOutputMode, int iWavesSoundMode)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RevertToDefault_64(m_wavesHandles.WAVESFXdb, iWavesOutputMode,
                        iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_RevertToDefault(m_wavesHandles.WAVESFXdb, iWavesOutputMode,
                        iWavesSoundMode);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RevertToDefault_64(m_wavesHandles.WAVESFXdvr, iWavesOutputMode,
                        iWavesSoundMode);
                }
                else
                {
                    bRet = WavesFX_Preset_RevertToDefault(m_wavesHandles.WAVESFXdvr, iWavesOutputMode,
                        iWavesSoundMode);
                }
            }

            return bRet;
        }

        // more preset_xxxx
        public Boolean WavesPreset_RegisterFile(bool bIsDb, String sPresetPath, String sTag, uint iFuture)
        {
            // sPresetPath and sTag are both sent as ANSI strings, and iFuture is forwarded
            // unchanged.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RegisterFile_64(m_wavesHandles.WAVESFXdb, sPresetPath, sTag, iFuture);
                }
                else
                {
                    bRet = WavesFX_Preset_RegisterFile(m_wavesHandles.WAVESFXdb, sPresetPath, sTag, iFuture);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RegisterFile_64(m_wavesHandles.WAVESFXdvr, sPresetPath, sTag, iFuture);
                }
                else
                {
                    bRet = WavesFX_Preset_RegisterFile(m_wavesHandles.WAVESFXdvr, sPresetPath, sTag, iFuture);
                }
            }

            return bRet;
        }


        /// <summary>
        /// pPresetData is an unmanaged pointer that the caller owns, and iSize is forwarded as its
        /// length. This method neither copies nor frees that memory.
        /// </summary>
        public Boolean WavesPreset_RegisterMem(bool bIsDb, IntPtr pPresetData, uint iSize, String sTag, uint iFuture)
        {
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RegisterMem_64(m_wavesHandles.WAVESFXdb, pPresetData, iSize,
                        sTag, iFuture);
                }
                else
                {
                    bRet = WavesFX_Preset_RegisterMem(m_wavesHandles.WAVESFXdb, pPresetData, iSize,
                        sTag, iFuture);
                }
            }
            else
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RegisterMem_64(m_wavesHandles.WAVESFXdvr, pPresetData, iSize,
                        sTag, iFuture);
                }
                else
                {
                    bRet = WavesFX_Preset_RegisterMem(m_wavesHandles.WAVESFXdvr, pPresetData, iSize,
                        sTag, iFuture);
                }
            }

            return bRet;
        }



        /// <summary>
        /// Maps an endpoint-type id to the matching handle for every _gen method. The result can be
        /// IntPtr.Zero, which those callers test before calling the library.
        /// </summary>
        private IntPtr GetWAVESFXPointer(int iWavesFxId)
        {
            // The int is cast to WavesLSEndpointType, and any value without a case, including
            // values outside the enum, falls to the default.
            switch ((WavesLSEndpointType)iWavesFxId)
            {
                case WavesLSEndpointType.WAVESEP_DB:
                    return m_wavesHandles.WAVESFXdb;


                case WavesLSEndpointType.WAVESEP_EQ:
                    return m_wavesHandles.WAVESFXeq;


                case WavesLSEndpointType.WAVESEP_MVP:
                    return m_wavesHandles.WAVESFXmvp;


                // WAVESEP_DVRR and the default both return WAVESFXdvr.
                case WavesLSEndpointType.WAVESEP_DVRR:
                    return m_wavesHandles.WAVESFXdvr;


                case WavesLSEndpointType.WAVESEP_DVEQ:
                    return m_wavesHandles.WAVESFXdvreq;


                case WavesLSEndpointType.WAVESEP_DVRMVP:
                    return m_wavesHandles.WAVESFXdvrmvp;


                default:
                    return m_wavesHandles.WAVESFXdvr;

            }
        }

        // IsValidWavesEndpoint()
        // returns false if this endpoint fails or hasn't attempted to init
        public bool IsValidWavesEndpoint()
        {
            // Both uninitialize paths clear the attempt flag and the valid flag together, so after
            // UnInitializeWaves this returns false until InitializeWaves runs again.
            if (!HasAttemptedInit)
            {
                return false;
            }
            if (m_device.DataFlow == EDataFlow.eCapture)
            {
                return m_wavesHandles.bCaptureValid;
            }
            return m_wavesHandles.bRenderValid;
        }



        /// <summary>
        /// The counts are read only here, and only the constructor calls this method.
        /// InitializeWaves and UnInitializeWaves do not refresh them, so a later re-initialization
        /// keeps the counts from construction.
        /// </summary>
        private unsafe void InitializeMemberVars()
        {
            m_iWavesOutputModeCount = CalcOutputModeNumber();

            int iSoundModeCount = 0;

            // DB
            WavesPreset_GetCountTorritix(false, null, &iSoundModeCount);
            // The MA sound-mode count comes from WAVESFXdvr (bIsDb false), while the output-mode
            // count came from WAVESFXdb. If the library writes nothing, 0 remains and the update
            // loops write nothing.
            m_iWavesSoundModeCount_MA = iSoundModeCount;

            // MVP
            iSoundModeCount = 0;
            // On render the DVR-MVP handle is zero, so the _gen call returns without writing and
            // m_iWavesSoundModeCount_MVP stays 0.
            WavesPreset_GetCount_gen((int)WavesLSEndpointType.WAVESEP_DVRMVP, null, &iSoundModeCount);
            m_iWavesSoundModeCount_MVP = iSoundModeCount;
        }






        // to be called back when a capture or render mmdevice is discovered or closed
        // to initialize the endpoint, return true means successfull, false otherwise
        public bool InitializeWaves()
        {
            // initialize the render or capture endpoint
            bool bRet = false;

            // Any flow other than eRender takes the capture path.
            if (m_device.DataFlow == EDataFlow.eRender)
            {
                bRet = InitializeWavesRender();
            }
            else
            {
                bRet = InitializeWavesCapture();
            }

            // Callbacks are registered whatever the init step returned, because
            // RegisterWavesCallbacks only needs the attempt flag. bRet reflects only the init
            // step, and the registration results are not returned.
            RegisterWavesCallbacks();

            return bRet;
        }

        /// <summary>
        /// Releases the handles first and then clears the callback fields, so a following
        /// InitializeWaves creates and registers new delegates.
        /// </summary>
        public bool UnInitializeWaves()
        {
            // uninitialize the render or capture endpoint
            bool bRet = false;

            if (m_device.DataFlow == EDataFlow.eRender)
            {
                bRet = UnInitializeWavesRender();
            }
            else
            {
                bRet = UnInitializeWavesCapture();
            }

            UnRegisterWavesCallbacks();

            return bRet;
        }


        private bool InitializeWavesRender()
        {
            // The device ID is appended after a semicolon to each render effect name, so each
            // render endpoint opens its own engines. For MA3 the suffix is dropped, and every MA3
            // endpoint opens the same names.
            String szEndpoint = m_device.ID;

            // ignore endpoint for ma3
            if (m_bIsMA3)
            {
                szEndpoint = "";
            }

            if (m_bIs64BitOS)
            {
                // The second argument picks the effect within "TorritixPresets": 0 feeds
                // WAVESFXdb, 1 feeds WAVESFXeq, and capture uses 2 for MVP.
                m_wavesHandles.WAVESFXdb = WavesFX_Initialize_64("TorritixPresets;" + szEndpoint, 0, null);
                m_wavesHandles.WAVESFXeq = WavesFX_Initialize_64("TorritixPresets;" + szEndpoint, 1, null);
                // The GFX engine is opened once. WAVESFXdvr is a copy of this pointer rather than
                // a second open, which is why uninitialize releases it only once.
                m_wavesHandles.WAVESFXdvreq = WavesFX_Initialize_64("APORenderGFX;" + szEndpoint, 0, null);
                m_wavesHandles.WAVESFXdvr = m_wavesHandles.WAVESFXdvreq;
            }
            else
            {
                m_wavesHandles.WAVESFXdb = WavesFX_Initialize("TorritixPresets;" + szEndpoint, 0, null);
                m_wavesHandles.WAVESFXeq = WavesFX_Initialize("TorritixPresets;" + szEndpoint, 1, null);
                m_wavesHandles.WAVESFXdvreq = WavesFX_Initialize("APORenderGFX;" + szEndpoint, 0, null);
                m_wavesHandles.WAVESFXdvr = m_wavesHandles.WAVESFXdvreq;
            }

            // set flag and return status
            m_wavesHandles.bRenderValid = true;
            // Both flags are set unconditionally, so success here means the opens were attempted.
            // A handle that came back as IntPtr.Zero shows up only in the zero tests of the _gen
            // methods and of uninitialize.
            m_wavesHandles.bHasAttemptedRenderInit = true;
            return m_wavesHandles.bRenderValid;
        }


        private bool InitializeWavesCapture()
        {
            bool bRet = false;

            if (m_bIs64BitOS)
            {
                // The capture effect names carry no device ID, so every capture endpoint opens the
                // same names. m_bIsMA3 plays no part here.
                m_wavesHandles.WAVESFXmvp = WavesFX_Initialize_64("TorritixPresets", 2, null);
                m_wavesHandles.WAVESFXdvrmvp = WavesFX_Initialize_64("APOMVCaptureLFX", 0, null);
            }
            else
            {
                m_wavesHandles.WAVESFXmvp = WavesFX_Initialize("TorritixPresets", 2, null);
                m_wavesHandles.WAVESFXdvrmvp = WavesFX_Initialize("APOMVCaptureLFX", 0, null);
            }

            //hadle our return
            m_wavesHandles.bCaptureValid = true;
            bRet = true;
            // tried and fail, doesn't mean anything that we did fail
            m_wavesHandles.bHasAttemptedCaptureInit = true;
            return bRet;
        }


        // Unintialize endpoint

        private bool UnInitializeWavesRender()
        {
            bool bRet = false;

            if (m_wavesHandles.WAVESFXdb != IntPtr.Zero)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Uninitialize_64(m_wavesHandles.WAVESFXdb);
                }
                else
                {
                    bRet = WavesFX_Uninitialize(m_wavesHandles.WAVESFXdb);
                }
            }

            // Each open handle is released whether or not the ones before it were. The result is
            // true only when WAVESFXdb was open and every release succeeded.
            if (m_wavesHandles.WAVESFXeq != IntPtr.Zero)
            {
                if (m_bIs64BitOS)
                {
                    bRet &= WavesFX_Uninitialize_64(m_wavesHandles.WAVESFXeq);
                }
                else
                {
                    bRet &= WavesFX_Uninitialize(m_wavesHandles.WAVESFXeq);
                }
            }

            // WAVESFXdvr is not released on its own, because it holds the same pointer as
            // WAVESFXdvreq and this call releases that shared engine.
            if (m_wavesHandles.WAVESFXdvreq != IntPtr.Zero)
            {
                if (m_bIs64BitOS)
                {
                    bRet &= WavesFX_Uninitialize_64(m_wavesHandles.WAVESFXdvreq);
                }
                else
                {
                    bRet &= WavesFX_Uninitialize(m_wavesHandles.WAVESFXdvreq);
                }
            }

            // whether we succeed or fail set our vars to zero
            m_wavesHandles.WAVESFXdb = IntPtr.Zero;
            // Handles are zeroed even when an uninitialize call failed. After this the engine
            // handles are no longer reachable from this object, and later calls through the
            // non-_gen methods pass IntPtr.Zero.
            m_wavesHandles.WAVESFXeq = IntPtr.Zero;
            m_wavesHandles.WAVESFXdvreq = IntPtr.Zero;
            m_wavesHandles.WAVESFXdvr = IntPtr.Zero;

            // flags
            m_wavesHandles.bHasAttemptedRenderInit = false;
            // Clearing the attempt flag makes HasAttemptedInit false, so RegisterWavesCallbacks
            // returns early until the next InitializeWaves.
            m_wavesHandles.bRenderValid = false;

            return bRet;
        }

        private bool UnInitializeWavesCapture()
        {
            bool bRet = false;

            // Capture release follows the render pattern: each non-zero handle is released, and
            // both are then zeroed whatever the results.
            if (m_wavesHandles.WAVESFXmvp != IntPtr.Zero)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Uninitialize_64(m_wavesHandles.WAVESFXmvp);
                }
                else
                {
                    bRet = WavesFX_Uninitialize(m_wavesHandles.WAVESFXmvp);
                }
            }

            // The DVR-MVP handle is released whether or not the MVP handle was. The result is
            // true only when the MVP handle was open and both releases succeeded.
            if (m_wavesHandles.WAVESFXdvrmvp != IntPtr.Zero)
            {
                if (m_bIs64BitOS)
                {
                    bRet &= WavesFX_Uninitialize_64(m_wavesHandles.WAVESFXdvrmvp);
                }
                else
                {
                    bRet &= WavesFX_Uninitialize(m_wavesHandles.WAVESFXdvrmvp);
                }
            }

            // whether we succeed or fail set our vars to zero
            m_wavesHandles.WAVESFXmvp = IntPtr.Zero;
            m_wavesHandles.WAVESFXdvrmvp = IntPtr.Zero;

            // flags
            m_wavesHandles.bHasAttemptedCaptureInit = false;
            // As on render, clearing both flags makes IsValidWavesEndpoint return false until
            // capture is initialized again.
            m_wavesHandles.bCaptureValid = false;

            return bRet;
        }


        /// <summary>
        /// Makes no native call to remove the registrations. It only clears the fields, so
        /// RegisterWavesCallbacks will create and register fresh delegates the next time.
        /// </summary>
        private void UnRegisterWavesCallbacks()
        {
            // waves callbacks, the waves documenation say that these callbacks are currently not treaded
            // this means that we shouldn't have to worry about bog service notification, locking etc...
            m_WavesPresetChangedCallback = null;
            m_WavesParameterChangedCallback = null;
        }


        private void RegisterWavesCallbacks()
        {
            // make sure this function is valid and wasn't registered previousely
            if (!HasAttemptedInit)
            {
                return;
            }


            // The null test means a repeated InitializeWaves with no uninitialize in between skips
            // registration, so the library is not given a second preset callback.
            if (m_WavesPresetChangedCallback == null)
            {
                m_WavesPresetChangedCallback = new WavesCallbackPresetChangedDelegate(WavesPresetChangedCallback);
                // bIsDb is false, so the callback is attached to the WAVESFXdvr handle, or on a
                // capture device to the WAVESFXdvrmvp handle.
                RegisterWavesPresetChangeNotificationMA4(false, m_WavesPresetChangedCallback);
            }

            if (m_WavesParameterChangedCallback == null)
            {
                m_WavesParameterChangedCallback = new WavesCallbackParameterChangedDelegate(WavesParameterChangedCallback);
                // As with the preset callback, this registers on WAVESFXdvr or WAVESFXdvrmvp, and
                // the field keeps the delegate alive for the native side.
                RegisterWavesParameterChangeNotificationMA4(false, m_WavesParameterChangedCallback);
            }
        }



        // 
        // REGISTER CALLBACKS
        //
        public Boolean RegisterWavesPresetChangeNotificationMA4(bool bIsDb, WavesCallbackPresetChangedDelegate wavesPresetCallBack)
        {
            // Registers the field m_WavesPresetChangedCallback, not the wavesPresetCallBack
            // argument, so the delegate given to the library is always the one this object keeps
            // referenced. Callers have to assign the field first, as RegisterWavesCallbacks does.
            Boolean bRet = false;
            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RegisterChangeNotification_64(WAVESFXdb, m_WavesPresetChangedCallback, IntPtr.Zero);
                }
                else
                {
                    bRet = WavesFX_Preset_RegisterChangeNotification(WAVESFXdb, m_WavesPresetChangedCallback, IntPtr.Zero);
                }
            }
            else
            {
                // A capture endpoint has no WAVESFXdvr; its engine is the DVR-MVP handle.
                IntPtr pEffect = m_device.DataFlow == EDataFlow.eCapture ? m_wavesHandles.WAVESFXdvrmvp : WAVESFXdvr;
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_Preset_RegisterChangeNotification_64(pEffect, m_WavesPresetChangedCallback, IntPtr.Zero);
                }
                else
                {
                    bRet = WavesFX_Preset_RegisterChangeNotification(pEffect, m_WavesPresetChangedCallback, IntPtr.Zero);
                }
            }
            return bRet;
        }

        public Boolean RegisterWavesParameterChangeNotificationMA4(bool bIsDb, WavesCallbackParameterChangedDelegate wavesParameterCallBack)
        {
            Boolean bRet = false;
            IntPtr pUserData = IntPtr.Zero;
            // 13 is passed as nFuture on every registration, and pUserData stays IntPtr.Zero.
            uint future = 13;

            if (bIsDb)
            {
                if (m_bIs64BitOS)
                {
                    bRet = WavesFX_RegisterChangeNotification_64(WAVESFXdb, future, wavesParameterCallBack, pUserData);
                }
                else
                {
                    bRet = WavesFX_RegisterChangeNotification(WAVESFXdb, future, wavesParameterCallBack, pUserData);
                }
            }
            else
            {
                // A capture endpoint has no WAVESFXdvr; its engine is the DVR-MVP handle.
                IntPtr pEffect = m_device.DataFlow == EDataFlow.eCapture ? m_wavesHandles.WAVESFXdvrmvp : WAVESFXdvr;
                if (m_bIs64BitOS)
                {
                    // Unlike the preset registration, this passes the wavesParameterCallBack
                    // argument itself, so the caller has to keep that delegate referenced.
                    // RegisterWavesCallbacks does this through m_WavesParameterChangedCallback.
                    bRet = WavesFX_RegisterChangeNotification_64(pEffect, future, wavesParameterCallBack, pUserData);
                }
                else
                {
                    bRet = WavesFX_RegisterChangeNotification(pEffect, future, wavesParameterCallBack, pUserData);
                }
            }

            return bRet;
        }




        //////////// SOME WAVES CALLBACKS
        private int RealOutputMode = 0;
        /// <summary>
        /// The Real fields keep the last values from the callbacks. RealUserData is written by both
        /// callbacks, so it holds whichever one ran last.
        /// </summary>
        private int RealSoundMode = 0;
        private uint RealIntFuture = 0;
        private Double RealDoubleFuture = 0;
        private IntPtr RealUserData = IntPtr.Zero;
        /// <summary>
        /// Filled once by InitializeMemberVars. UpdateLyncState and UpdateSubPresets take their
        /// loop bounds from the first two, and UpdateMVPSubPresets uses the MVP sound count.
        /// </summary>
        private int m_iWavesOutputModeCount = 0;
        private int m_iWavesSoundModeCount_MA = 0;
        private int m_iWavesSoundModeCount_MVP = 0;

        /// <summary>
        /// The library calls this through the cdecl delegate. The arguments are stored before the
        /// event is raised, so handlers see the same values the fields hold.
        /// </summary>
        private void WavesPresetChangedCallback(int nOutputMode, int nSoundMode, IntPtr pUserData)
        {
            RealOutputMode = nOutputMode;
            RealSoundMode = nSoundMode;
            RealUserData = pUserData;

            // With no subscribers, the values are still stored in the fields.
            if (PresetChangedEvent != null)
            {
                PresetChangedEvent(m_device, RealOutputMode, RealSoundMode, RealUserData);
            }
        }

        /// <summary>
        /// Same pattern for parameter changes: store the values, then raise ParameterChangedEvent
        /// with this endpoint's device.
        /// </summary>
        private void WavesParameterChangedCallback(uint nFuture, Double dFuture, IntPtr pUserData)
        {
            RealIntFuture = nFuture;
            RealDoubleFuture = dFuture;
            RealUserData = pUserData;

            if (ParameterChangedEvent != null)
            {
                ParameterChangedEvent(m_device, RealIntFuture, RealDoubleFuture, RealUserData);
            }
        }




        //
        // 32 bit
        //
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr WavesFX_Initialize(String szEffect, uint nIgnore, String szPath);

        /// <summary>
        /// The 32-bit imports resolve each export by the method name in MaxxAudioAPOShell.dll. The
        /// library is loaded at the first call, which happens inside the constructor, so a missing
        /// DLL or export surfaces there as DllNotFoundException or EntryPointNotFoundException.
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Uninitialize(IntPtr pWavesFx);

        /// <summary>
        /// A Boolean return with no MarshalAs is marshalled as a 4-byte Win32 BOOL, where any
        /// non-zero value reads as true.
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_IsConnectionActive(IntPtr pWavesFx);

        /// <summary>
        /// The int[] and Double[] arrays are blittable and pinned for the call. nCount is passed
        /// separately and is not tied to the array length.
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_SetParametersArray(IntPtr pWavesFx, int[] pnParameters, Double[] pcdValues, int nCount);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_SetParameter(IntPtr pWavesFx, uint nParameter, Double dValue);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_GetParametersArray(IntPtr wfx, uint[] pnParameters, Double[] pdValues, uint nCount);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_GetParameter(IntPtr pWavesFx, uint nParameter, Double* pdValue);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_GetChunk(IntPtr pWavesFx, int nParameter, byte[] pBuffer, ulong pnSize);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_SetChunk(IntPtr pWavesFx, int nParameter, byte[] pBuffer, ulong pnSize);

        /// <summary>
        /// The uint* and int* parameters need an unsafe context, which is why the wrappers that
        /// pass them are declared unsafe.
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_Preset_GetType(IntPtr wfx, int nOutputMode, int nSoundMode, uint* pnType);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetType(IntPtr wfx, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_Preset_GetActive(IntPtr wfx, int* pnOutputMode, int* pnSoundMode);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetActive(IntPtr wfx, int nOutputMode, int nSoundMode);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetParameter(IntPtr wfx, uint nParameter, Double dValue,
            int nOutputMode, int nSoundMode);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_Preset_GetParameter(IntPtr wfx, uint nParameter, Double* pdValue,
            int nOutputMode, int nSoundMode);

        /// <summary>
        /// The uint[] ids and Double[] values are passed as pointers to their first elements. For
        /// the Get version, results are written straight into the caller's Double[].
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetParametersArray(IntPtr wfx, uint[] nParameters,
            Double[] dValues, uint nCount, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_GetParametersArray(IntPtr wfx, uint[] nParameters,
            Double[] dValues, uint nCount, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_GetName(IntPtr wfx, byte[] szName, int nBufferSize,
            int nOutputMode, int nSoundMode, uint nType);

        /// <summary>
        /// The delegate parameter is marshalled to a native function pointer. That pointer stays
        /// valid only while the managed delegate is reachable, which the callback fields provide.
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_RegisterChangeNotification(IntPtr wfx,
                WavesCallbackPresetChangedDelegate pCallbackFunc, IntPtr pUserData);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_RegisterChangeNotification(IntPtr wfx, uint nFuture,
            WavesCallbackParameterChangedDelegate pCallbackFunc, IntPtr pUserData);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SaveDefault(IntPtr wfx, String szPresetPath);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_Preset_GetCount(IntPtr wfx, int* pnOutputModeCount, int* pnSoundModeCount);

        /// <summary>
        /// [Out] with LPWStr copies the native UTF-16 text back into the StringBuilder after the
        /// call.
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_GetNameW(IntPtr wfx, [Out, MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder szName, int nBufferSize, int nOutputMode, int nSoundMode, uint nType);

        /// <summary>
        /// [In] with LPWStr sends szName as a null-terminated UTF-16 copy. Changes the library
        /// makes to it are not copied back.
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetNameW(IntPtr wfx, [In, MarshalAs(UnmanagedType.LPWStr)]
            String szName, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_Add(IntPtr wfx, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_Delete(IntPtr wfx, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_RevertToDefault(IntPtr wfx, int nOutputMode, int nSoundMode);

        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_RegisterFile(IntPtr wfx, String szPresetPath, String szTag, uint nFuture);

        /// <summary>
        /// pPresetData is passed as a raw pointer with no marshalling, and szTag is converted to
        /// ANSI.
        /// </summary>
        [DllImport("MaxxAudioAPOShell.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_RegisterMem(IntPtr wfx, IntPtr pPresetData,
            uint nSize, String szTag, uint nFuture);










        //
        // 64 Bit
        //
        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Initialize", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr WavesFX_Initialize_64(String szEffect, uint nIgnore, String szPath);

        /// <summary>
        /// The 64-bit imports map each _64 method to the same export name through EntryPoint. The
        /// C# names differ, but the native symbols match the 32-bit set, loaded from
        /// MaxxAudioAPOShell64.dll.
        /// </summary>
        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Uninitialize", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Uninitialize_64(IntPtr pWavesFx);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_IsConnectionActive", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_IsConnectionActive_64(IntPtr pWavesFx);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_SetParametersArray", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_SetParametersArray_64(IntPtr pWavesFx, int[] pnParameters, Double[] pcdValues, int nCount);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_SetParameter", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_SetParameter_64(IntPtr pWavesFx, uint nParameter, Double dValue);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_GetParametersArray", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_GetParametersArray_64(IntPtr wfx, uint[] pnParameters, Double[] pdValues, uint nCount);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_GetParameter", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_GetParameter_64(IntPtr pWavesFx, uint nParameter, Double* pdValue);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_GetChunk", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_GetChunk_64(IntPtr pWavesFx, int nParameter, byte[] pBuffer, ulong pnSize);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_SetChunk", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_SetChunk_64(IntPtr pWavesFx, int nParameter, byte[] pBuffer, ulong pnSize);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_GetType", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_Preset_GetType_64(IntPtr wfx, int nOutputMode, int nSoundMode, uint* pnType);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_SetType", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetType_64(IntPtr wfx, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_GetActive", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_Preset_GetActive_64(IntPtr wfx, int* pnOutputMode, int* pnSoundMode);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_SetActive", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetActive_64(IntPtr wfx, int nOutputMode, int nSoundMode);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_SetParameter", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetParameter_64(IntPtr wfx, uint nParameter, Double dValue,
            int nOutputMode, int nSoundMode);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_GetParameter", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_Preset_GetParameter_64(IntPtr wfx, uint nParameter, Double* pdValue,
            int nOutputMode, int nSoundMode);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_SetParametersArray", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetParametersArray_64(IntPtr wfx, uint[] nParameters,
            Double[] dValues, uint nCount, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_GetParametersArray", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_GetParametersArray_64(IntPtr wfx, uint[] nParameters,
            Double[] dValues, uint nCount, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_GetName", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_GetName_64(IntPtr wfx, byte[] szName, int nBufferSize,
            int nOutputMode, int nSoundMode, uint nType);

        /// <summary>
        /// Same delegate lifetime rule as the 32-bit registration import: the managed delegate has
        /// to stay referenced for as long as the library may call it.
        /// </summary>
        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_RegisterChangeNotification", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_RegisterChangeNotification_64(IntPtr wfx,
                WavesCallbackPresetChangedDelegate pCallbackFunc, IntPtr pUserData);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_RegisterChangeNotification", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_RegisterChangeNotification_64(IntPtr wfx, uint nFuture,
            WavesCallbackParameterChangedDelegate pCallbackFunc, IntPtr pUserData);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_SaveDefault", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SaveDefault_64(IntPtr wfx, String szPresetPath);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_GetCount", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern Boolean WavesFX_Preset_GetCount_64(IntPtr wfx, int* pnOutputModeCount,
            int* pnSoundModeCount);

        /// <summary>
        /// Same StringBuilder capacity rule as the 32-bit GetNameW import.
        /// </summary>
        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_GetNameW", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_GetNameW_64(IntPtr wfx, [Out, MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder szName, int nBufferSize, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_SetNameW", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_SetNameW_64(IntPtr wfx, [In, MarshalAs(UnmanagedType.LPWStr)]
            String szName, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_Add", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_Add_64(IntPtr wfx, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_Delete", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_Delete_64(IntPtr wfx, int nOutputMode, int nSoundMode, uint nType);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_RevertToDefault", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_RevertToDefault_64(IntPtr wfx, int nOutputMode, int nSoundMode);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_RegisterFile", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_RegisterFile_64(IntPtr wfx, String szPresetPath, String szTag, uint nFuture);

        [DllImport("MaxxAudioAPOShell64.dll", EntryPoint = "WavesFX_Preset_RegisterMem", CallingConvention = CallingConvention.Cdecl)]
        static extern Boolean WavesFX_Preset_RegisterMem_64(IntPtr wfx, IntPtr pPresetData,
            uint nSize, String szTag, uint nFuture);
    }
}
