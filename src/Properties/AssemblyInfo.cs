using System.Windows;

// The controls' default styles are in Themes/Generic.xaml of this assembly. Mono has no
// PresentationFramework and cannot read an assembly that carries this attribute (resource lookups
// and access checks fail), so the project compiles this file only when building on Windows.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
