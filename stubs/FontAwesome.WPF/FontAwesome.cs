// Stand-in for the FontAwesome.WPF library, which NuGet does not serve: PelvodorInitialize loads
// FontAwesome.WPF.dll from beside the plug-in, and nothing of it is called, so it holds no types.
namespace FontAwesome.WPF
{
}
