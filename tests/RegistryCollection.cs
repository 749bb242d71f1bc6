using Microsoft.Win32;
using Xunit;

namespace ClapTests
{
    /// <summary>
    /// Tests that share Mono's file registry or the audio host's static state run one after
    /// another in this collection. The locale is seeded before LocalizeLanguage's static
    /// constructor reads it.
    /// </summary>
    [CollectionDefinition("Registry")]
    public class RegistryCollection : ICollectionFixture<RegistrySeed>
    {
    }

    public class RegistrySeed
    {
        public RegistrySeed()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Locale"))
            {
                key.SetValue("", "00000409");
            }
        }
    }
}
