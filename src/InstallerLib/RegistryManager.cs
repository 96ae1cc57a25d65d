// Stand-in for the installer's registry reader. The edition is a purchase check: this answers
// that the Starter Edition (the restricted one) is installed. Only tests set it otherwise.
namespace InstallerLib
{
    public static class RegistryManager
    {
        public static bool IsStarterEdition { get; internal set; } = true;
    }
}
