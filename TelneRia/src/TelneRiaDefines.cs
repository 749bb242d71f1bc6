using System;

namespace TelneRia
{
    public static class TelneRiaDefines
    {
        /// <summary>
        /// Substrings of the sound card's endpoint hardware IDs (lower case, as the device
        /// topology reports them): its codecs 4210 and 4213.
        /// </summary>
        public static readonly string[] BrinovelEndpointHWIDs = { "ven_1013&dev_4210", "ven_1013&dev_4213" };

        /// <summary>
        /// The event context of the panel's own volume changes.
        /// </summary>
        public static readonly Guid MitaRixVolumeGuid = new Guid("3f1d8a52-7c4e-4b9a-a0d6-5e2c91b7f4e3");
    }
}
