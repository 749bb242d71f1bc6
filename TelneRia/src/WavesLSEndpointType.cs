namespace TelneRia
{
    /// <summary>
    /// The engine handles of a Waves endpoint, in the order of WavesEndpoint's switch.
    /// </summary>
    public enum WavesLSEndpointType
    {
        WAVESEP_DB = 0,
        WAVESEP_EQ = 1,
        WAVESEP_MVP = 2,
        WAVESEP_DVRR = 3,
        WAVESEP_DVEQ = 4,
        WAVESEP_DVRMVP = 5
    }
}
