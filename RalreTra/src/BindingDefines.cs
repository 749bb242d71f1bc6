namespace RalreTra
{
    /// <summary>
    /// The property keys and CLSIDs that the effect models look for in an endpoint's FxProperties
    /// and in the sound card's APO chains, and the names of the surround profiles.
    /// </summary>
    public static class BindingDefines
    {
        // Windows' PKEY_FX_PreMixEffectClsid and PKEY_FX_PostMixEffectClsid, as FxProperties value names.
        public const string csPropertyKey_SYSFX_PREMIX_CLSID = "{d04e05a6-594b-4fb6-a80d-01af5eed7d1d},1";
        public const string csPropertyKey_SYSFX_POSTMIX_CLSID = "{d04e05a6-594b-4fb6-a80d-01af5eed7d1d},2";

        // The sound card's FxProperties values: the LFX and GFX chain numbers (DWORD), and the
        // Andrea features the driver exposes (DWORD mask).
        public const string csPropertyKey_ChainFX_LFX_ChainID = "{4b8f1d2e-6c3a-4e7b-9f05-2a1c8d3e7b60},1";
        public const string csPropertyKey_ChainFX_GFX_ChainID = "{4b8f1d2e-6c3a-4e7b-9f05-2a1c8d3e7b60},2";
        public const string csAndrea_ExposedFeatures = "{4b8f1d2e-6c3a-4e7b-9f05-2a1c8d3e7b60},3";

        // The CLSIDs of the sound card's APOs.
        public const string csUserEqualizer_SYSFX_PREMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F11}";
        public const string csVirtualizer_SYSFX_PREMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F12}";
        public const string csFennoTo_SYSFX_PREMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F13}";
        public const string csBassEnhancer_SYSFX_PREMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F14}";
        public const string csBassEnhancer_SYSFX_POSTMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F15}";
        public const string csBandExpander_SYSFX_PREMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F16}";
        public const string csBandExpander_SYSFX_POSTMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F17}";
        public const string csAndrea_SYSFX_PREMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F18}";
        public const string csAndrea_SYSFX_POSTMIX_CLSID = "{5E7A1C30-8B2D-4F6E-A914-3C0D2B7E5F19}";

        // The surround profiles as VisibleSurroundProfiles names them.
        public const string CVTStereoSpeakersString = "Stereo Speakers";
        public const string CVTStereoHeadphonesString = "Stereo Headphones";
        public const string CVTStereoPassThrough = "Pass Through";
        public const string CVTCustomString = "Custom";
    }
}
