using System.Windows;

// The content controls and the SoundRecorder control take their default styles from
// Themes/Generic.xaml in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
