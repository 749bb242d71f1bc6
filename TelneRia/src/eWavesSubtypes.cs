/*
 * Bit-flag values for audio subtypes, each followed by a _BIT member holding its bit index, so
 * every flag equals 1 shifted left by that index.
 */
namespace TelneRia
{
    public enum eWavesSubtypes
    {
        SUBTYPE_MAXXAUDIO_OFF = 0x0001,
        SUBTYPE_MAXXAUDIO_OFF_BIT = 0,

        SUBTYPE_MAXXVOLUME_OFF = 0x0002,
        SUBTYPE_MAXXVOLUME_OFF_BIT = 1,

        SUBTYPE_LEVELER_OFF = 0x0004,
        SUBTYPE_LEVELER_OFF_BIT = 2,

        SUBTYPE_LEVELER_NORMAL = 0x0008,
        SUBTYPE_LEVELER_NORMAL_BIT = 3,

        /// <summary>
        /// For example, 0x0010 is 1 &lt;&lt; 4, and 4 is the index in SUBTYPE_LEVELER_MIDNIGHT_BIT.
        /// </summary>
        SUBTYPE_LEVELER_MIDNIGHT = 0x0010,
        SUBTYPE_LEVELER_MIDNIGHT_BIT = 4,

        SUBTYPE_USER_EQ = 0x0020,
        SUBTYPE_USER_EQ_BIT = 5,

        SUBTYPE_LYNC_CALL_ACTIVE = 0x0040,
        SUBTYPE_LYNC_CALL_ACTIVE_BIT = 6,
    };
}
