/*
 * Defines the numeric identifiers passed between this program and the effect endpoints: MAAP
 * processing parameters, UI-level parameters and output modes, MVP subtype flags with their bit
 * positions, and MVP capture parameters. Every member has an explicit value, the values are not
 * contiguous, and a few names share one value. Converting by value is therefore reliable, while
 * stepping through members by incrementing is not. BrinovelWavesApi.UpdateParameter takes
 * eWavesParams and eWavesMVPSubtypes, and the MVP default preset save ORs eWavesMVPSubtypes flags
 * into one int.
 */
using System;
using CoreAudioApi;

namespace TelneRia
{
    /// <summary>
    /// MAAP parameter ids; MAAP_UNKNOWN = -1 sits below every real id. Source order is not value
    /// order, and some integers, such as 38, have no name.
    /// </summary>
    public enum eWaves : int
    {
        MAAP_UNKNOWN = -1,
        MAAP_SYSTEM_TYPE = 0,
        MAAP_BYPASS_ALL = 1,
        MAAP_MUTE = 2,
        MAAP_BALANCE = 3,
        MAAP_MAXX_BASS_EFFECT = 4,                    // float(db) MaxxBass Gain, used in MA3
        MAAP_MAXX_BASS_FREQUENCY = 5,
        MAAP_MAXX_BASS_ACTIVE = 6,                    // Boolean
        MAAP_MAXX_HF_EFFECT = 7,                        // float(db) MaxxHD Gain, used in MA3
        MAAP_MAXX_HF_FREQUENCY = 8,
        MAAP_MAXX_HF_ACTIVE = 9,                        // Boolean
        MAAP_MAXX_3D_EFFECT = 10,                        // float(db) MaxxSpace Gain, not used in MA3
        MAAP_MAXX_3D_SPAN = 11,
        MAAP_MAXX_3D_LOW_FREQUENCY = 12,
        MAAP_MAXX_3D_ACTIVE = 13,                        // Boolean
        MAAP_IVOLUME_GAIN = 14,
        MAAP_IVOLUME_DYNAMIC = 15,
        MAAP_IVOLUME_LOW_LEVEL_GAIN = 16,
        MAAP_IVOLUME_GATE = 17,
        MAAP_IVOLUME_HARDKNEE = 19,
        MAAP_IVOLUME_ACTIVE = 20,                        // Boolean
        MAAP_IPEQ_ACTIVE = 21,                            // Boolean
        MAAP_ATTACH_SYSTEM_VOLUME = 22,                // Boolean
        /// <summary>
        /// Value 18 fills the gap between MAAP_IVOLUME_GATE = 17 and MAAP_IVOLUME_HARDKNEE = 19,
        /// even though it is listed later.
        /// </summary>
        MAAP_IVOLUME_A_LEVELER_ACTIVE = 18,            // Boolean
        MAAP_IVOLUME_A_LEVELER_THRESHOLD = 23,
        MAAP_IVOLUME_B_LEVELER_ACTIVE = 24,            // Boolean
        MAAP_IVOLUME_B_LEVELER_THRESHOLD = 25,
        MAAP_IVOLUME_LEVELER_SELECT = 26,
        MAAP_IVOLUME_TRIM_OUTPUT = 27,
        MAAP_MAXX_BASS_HIGH_PASS_ACTIVE = 28,
        MAAP_MAXX_BASS_HIGH_PASS_FREQ = 29,
        MAAP_AEQ_ACTIVE = 30,
        MAAP_USER_CONTROL_1 = 31,
        MAAP_TRIM_INPUT = 32,
        MAAP_IVOLUME_RANGE_FACTOR = 33,
        MAAP_MAXX_BASS_RANGE_FACTOR = 34,                // MA3
        MAAP_MAXX_HF_RANGE_FACTOR = 35,                    // MA3
        MAAP_MAXX_3D_RANGE_FACTOR = 36,
        MAAP_MAXX_BASS_ORIGINAL_BASS = 37,                // MA3
        MAAP_IPEQ_2_ACTIVE = 39,
        /// <summary>
        /// The Curtis-marked ids start at 150, well above MAAP_IPEQ_2_ACTIVE = 39.
        /// </summary>
        MAAP_CENTER_ACTIVE = 150,                        // Curtis
        MAAP_CENTER_GAIN_CENTER = 151,                    // Curtis
        MAAP_CENTER_GAIN_LEFTRIGHT = 152,        // Curtis
        MAAP_LEVELER_ACTIVE = 153,                        // Curtis
        MAAP_LEVELER_TARGET = 154,                        // Curtis
        MAAP_LEVELER_RANGE = 155,                        // Curtis
        MAAP_LEVELER_CURVE = 156,                        // Curtis
        MAAP_MAXX_BASS_COMP_INT = 157,
        MAAP_MAXX_BASS_CUTOFF_RATIO = 158,
        MAAP_MAXX_BASS_INTENSITY_RATIO = 159,

        MAAP_MAXX_BASS_OUTPUT_LP_RATIO_A = 160,
        MAAP_MAXX_BASS_OUTPUT_LP_RATIO_B = 161,
        MAAP_MAXX_BASS_INPUT_HP_RATIO = 162,
        MAAP_MAXX_BASS_AMOUNT = 163, // "Amount" of bass for the processing modes.

        /// <summary>
        /// MAAP_LAST shares 163 with MAAP_MAXX_BASS_AMOUNT, so Enum.ToString on 163 may return
        /// either name. The MVBAND members below use values above it.
        /// </summary>
        MAAP_LAST = 163,

        /// <summary>
        /// Only three band ids are named: band 0 on/off at 181, band 0 makeup at 186 and band 7
        /// on/off at 286.
        /// </summary>
        MAAP_MVBAND0_ONOFF = 181,
        MAAP_MVBAND0_MAKEUP = 186,
        MAAP_MVBAND7_ONOFF = 286, // MVP End of Band7
    }


    /// <summary>
    /// Type of UpdateParameter's wavesCommand argument. It holds parameter ids plus output-mode
    /// values 0–6 that sit far below those ids.
    /// </summary>
    public enum eWavesParams : int                                                  // see eMaapParameter/eMaapPlugInParameter
    {
        /// <summary>
        /// PARAM_OUTPUT_MODE and PARAM_SOUND_MODE, at 90 and 91, are the lowest parameter ids,
        /// below the block that starts at 101.
        /// </summary>
        PARAM_OUTPUT_MODE = 90,
        PARAM_SOUND_MODE = 91,
        PARAM_MAXXAUDIO_OFF = 101,                                                  // v6.1+
        PARAM_MAXXAUDIO_ON = 102,                                                   // v6.1+
        PARAM_BASS_ON = 103,                                                        // v6.1+
        PARAM_BASS_LEVEL = 104,                                                     // v6.1+
        PARAM_TREBLE_ON = 105,                                                      // v6.1+
        PARAM_TREBLE_LEVEL = 106,                                                   // v6.1+
        PARAM_STEREO_ON = 107,                                                      // v6.1+
        PARAM_STEREO_LEVEL = 108,                                                   // v6.1+
        PARAM_VOLUME_ON = 109,                                                      // v6.1+
        PARAM_DIALOG_ON = 110,                                                      // v6.1+
        PARAM_LEVELER_ON = 111,                                                     // v6.1+
        PARAM_LEVELER_TYPE_NORMAL = 112,                                            // v6.1+
        PARAM_LEVELER_TYPE_MIDNIGHT = 113,                                          // v6.1+
        PARAM_EQ_OFF = 114,                                                         // v6.1+
        PARAM_EQ_ON = 115,                                                          // v6.1+
        // Processing Modes
        PARAM_MAXX_SPACE_ON = 116,                                                  // v6.5+
        PARAM_BASS_BOOST_ON = 117,                                                  // v6.5+
        PARAM_MAXX_DIALOG_LEVEL = 118,                                              // v6.5+
        PARAM_BASS_BOOST_LEVEL = 119,                                               // v6.5+
        PARAM_HEADPHONES_ENDPOINT_PNG = 120,                                        // v6.5+
        PARAM_EXTERNAL_ENDPOINT_PNG = 121,                                          // v6.5+
        // Processing Modes -- EQ Settings
        PARAM_EQ_GAIN_BAND1 = 130,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND2 = 131,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND3 = 132,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND4 = 133,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND5 = 134,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND6 = 135,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND7 = 136,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND8 = 137,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND9 = 138,                                                  // v6.5+
        PARAM_EQ_GAIN_BAND10 = 139,                                                 // v6.5+
        PARAM_PRESET_INDEX = 150,                                                   // v6.1+
        PARAM_PRESET_DELETE = 151,                                                  // v6.1+
        PARAM_PRESET_SAVE = 152,                                                    // v6.1+
        PARAM_SHOW_METERS = 153,                                                    // v6.5+
        /// <summary>
        /// Sound mode n maps to 154 + n, so PARAM_SOUND_MODE_3 = 157; these follow
        /// PARAM_SHOW_METERS = 153 directly.
        /// </summary>
        PARAM_SOUND_MODE_0 = 154,                                                   // v6.5+
        PARAM_SOUND_MODE_1 = 155,                                                   // v6.5+
        PARAM_SOUND_MODE_2 = 156,                                                   // v6.5+
        PARAM_SOUND_MODE_3 = 157,                                                   // v6.5+
        PARAM_SOUND_MODE_4 = 158,                                                   // v6.5+
        PARAM_SOUND_MODE_5 = 159,                                                   // v6.4+
        /// <summary>
        /// PARAM_STATIC_CAPTION and PARAM_STATIC_PRESET both equal 1001, so a value of 1001 cannot
        /// tell them apart and Enum.ToString may return either name.
        /// </summary>
        PARAM_STATIC_CAPTION = 1001,                                                // used for header/label (v6.1+)....new value for v6.5+
        PARAM_STATIC_PRESET = 1001,                                                 // v6.5+
        PARAM_STATIC_GAIN1 = 1010,                                                  // v6.5+
        PARAM_STATIC_GAIN2 = 1011,                                                  // v6.5+
        PARAM_STATIC_GAIN3 = 1012,                                                  // v6.5+
        PARAM_STATIC_GAIN4 = 1013,                                                  // v6.5+
        PARAM_STATIC_GAIN5 = 1014,                                                  // v6.5+
        PARAM_STATIC_GAIN6 = 1015,                                                  // v6.5+
        PARAM_STATIC_GAIN7 = 1016,                                                  // v6.5+
        PARAM_STATIC_GAIN8 = 1017,                                                  // v6.5+
        PARAM_STATIC_GAIN9 = 1018,                                                  // v6.5+
        PARAM_STATIC_GAIN10 = 1019,                                                 // v6.5+
        /// <summary>
        /// Output mode values 0–6 share this enum with the parameter ids but do not overlap them,
        /// since the lowest id is 90.
        /// </summary>
        OUTPUT_MODE_0 = 0,                                                          // headphones
        OUTPUT_MODE_1 = 1,                                                          // speakers
        OUTPUT_MODE_2 = 2,                                                          // 2.0 External
        OUTPUT_MODE_3 = 3,                                                          // reserved
        OUTPUT_MODE_4 = 4,                                                          // Mobile Hijack
        OUTPUT_MODE_5 = 5,                                                          // Curtis 2.0
        OUTPUT_MODE_6 = 6,                                                          // Curtis 2.1
        /// <summary>
        /// 5000 lies far above every other member, clear of the 1001–1019 static ids.
        /// </summary>
        PARAM_WAVES_LYNC_EVENT = 5000,                                              //  Unifed Communications event received by Waves Endpoint shell
    }

    /// <summary>
    /// Each flag equals 1 shifted left by its _BIT member; for example, SUBTYPE_MAXXBEAM_CONFERENCE
    /// = 1 &lt;&lt; 3 = 0x8. Flags and bit positions share one enum, so numbers collide:
    /// SUBTYPE_MAXXVOICEPRO_OFF and SUBTYPE_LYNC_CALL_ACTIVE_BIT are both 1. The enum has no
    /// [Flags] attribute, yet OR-ing flags still works, as the MVP default preset save does with
    /// 0x1 | 0x4 = 5.
    /// </summary>
    public enum eWavesMVPSubtypes : int
    {
        SUBTYPE_MAXXVOICEPRO_OFF = 0x1,                // MVap OFF ('none' mode).
        SUBTYPE_MAXXVOICEPRO_OFF_BIT = 0,

        SUBTYPE_LYNC_CALL_ACTIVE = 0x2,                // Skype messenger call active.
        SUBTYPE_LYNC_CALL_ACTIVE_BIT = 1,

        SUBTYPE_MAXXBEAM_SINGLE_SPEAKER = 0x4,        // One person speaking in room.
        SUBTYPE_MAXXBEAM_SINGLE_SPEAKER_BIT = 2,                // One person speaking in room.

        SUBTYPE_MAXXBEAM_CONFERENCE = 0x8,            // People around meeting table.
        SUBTYPE_MAXXBEAM_CONFERENCE_BIT = 3,                // People around meeting table.
    };

    /// <summary>
    /// Stored as uint so that MVAP_UNKNOWN can be 0xffffffff, the largest uint; cast to int it
    /// reads -1. The ids are grouped in ranges: switches from 1000, CNS from 1021, beamforming from
    /// 1051, compressor from 1081, EC from 1101 and volume from 1121.
    /// </summary>
    public enum eWavesMVPParams : uint
    {
        MVAP_UNKNOWN = 0xffffffff,
        MVAP_MAIN_ACTIVE = 1000,
        MVAP_MAXX_VOLUME_ACTIVE = 1001,
        MVAP_CNS_ACTIVE = 1002,
        MVAP_AEC_ACTIVE = 1003,
        MVAP_EQ_ACTIVE = 1004,
        MVAP_BEAMFORMING_ACTIVE = 1005,
        MVAP_DEESSER_ACTIVE = 1006,
        MVAP_CNS_THRESHOLD = 1021,
        MVAP_CNS_RESIDUAL_EC_ACTIVE = 1022,
        MVAP_CNS_RESIDUAL_EC = 1023,

        MVAP_CNS_REDUCTION_MIN = 1024,
        MVAP_CNS_SMOOTHING = 1025,
        MVAP_CNS_FC_MIN = 1026,
        MVAP_CNS_FC_MAX = 1027,
        MVAP_CNS_RESIDUAL_ATT = 1028,
        MVAP_CNS_RESIDUAL_REL = 1029,
        MVAP_CNS_EXPNDR_MAX_ATTEN = 1030,
        MVAP_CNS_APPLY_GLOBAL_HP = 1031,
        MVAP_CNS_APPLY_GLOBAL_LP = 1032,
        MVAP_CNS_NUM_ACTIVE_BANDS = 1033,
        MVAP_CNS_ENVIRONMENT_ACTIVE = 1034,
        MVAP_CNS_OFFSET_HOLD_THR = 1035,

        MVAP_BEAMFORMING_FOCUS = 1051,
        MVAP_BEAMFORMING_DIRECTION = 1052,
        MVAP_BEAMFORMING_OOBSILENCE = 1053,
        MVAP_BEAMFORMING_OOBFOCUS = 1054,
        MVAP_BEAMFORMING_OOBLIMITDB = 1055,
        MVAP_BEAMFORMING_OOBTHRESHOLD = 1056,
        MVAP_BEAMFORMING_DIFFGAINDB = 1057,
        MVAP_BEAMFORMING_NC = 1058,
        MVAP_BEAMFORMING_NCSTRENGTHDB = 1059,
        MVAP_BEAMFORMING_DMIC = 1060,
        MVAP_BEAMFORMING_SWAPMIC = 1061,
        MVAP_BEAMFORMING_LOWTHROUGH = 1062,
        MVAP_BEAMFORMING_SELECT = 1063, // 10.0 to 10.2 builds only. It's called "MVAP_Params::BFMAP_BEAMFORMING_SELECT_ONAXIS".

        MVAP_BEAMFORMING_MIC_TYPE = 1064,

        MVAP_COMPRESSOR_ACTIVE = 1081,
        MVAP_COMPRESSOR_MU_GAIN = 1082,
        MVAP_COMPRESSOR_THRESH = 1083,
        MVAP_COMPRESSOR_RATIO = 1084,
        MVAP_COMPRESSOR_ATTACK = 1085,//ms
        MVAP_COMPRESSOR_RELEASE = 1086,//ms
        MVAP_COMPRESSOR_HARD_KNEE = 1087,

        MVAP_EC_HALF_DUPLEX = 1101,
        MVAP_EC_1 = 1102,
        MVAP_EC_2 = 1103,
        MVAP_EC_3 = 1104,
        MVAP_EC_4 = 1105,

        MVAP_VOLUME_GAIN = 1121,
        MVAP_VOLUME_NOISE_GATE = 1122,
        MVAP_VOLUME_HARD_KNEE = 1123,
        MVAP_VOLUME_INPUT = 1124,
        MVAP_VOLUME_OUTPUT = 1125,
    };
}
