using System.Windows;

// The default styles of BlueContainer and TimePicker are looked up in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
