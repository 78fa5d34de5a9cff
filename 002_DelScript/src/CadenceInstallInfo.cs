/*
 * Holds one registry uninstall entry's display version and installation folder.
 */
namespace DelScript
{
    public class CadenceInstallInfo
    {
        public string version = string.Empty;
        public string installPath = string.Empty;
    }
}
