using System.Windows;

// The controls' default styles are in Themes/Generic.xaml of this assembly. Mono has no
// PresentationFramework and cannot read an assembly that carries this attribute (resource lookups
// and access checks fail), so the project defines WPF_THEME_INFO only when building on Windows.
#if WPF_THEME_INFO
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif
