namespace ClapTests
{
    /// <summary>
    /// The endpoints of the CoreAudioApi stand-in's device list that the tests use.
    /// </summary>
    internal static class Devices
    {
        public const string Speakers = "{0.0.0.00000000}.{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b01}";
        public const string Microphone = "{0.0.1.00000000}.{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b02}";
        public const string Headphones = "{0.0.0.00000000}.{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b03}";
        public const string Hdmi = "{0.0.0.00000000}.{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b04}";
        public const string UsbMicrophone = "{0.0.1.00000000}.{6a7d3c1e-21b4-4f3a-9c55-0d1e2f3a4b05}";
    }
}
