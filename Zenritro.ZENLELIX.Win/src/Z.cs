// Stand-in for the obfuscator's string lookup class, which is missing: it decodes nothing and
// returns its argument unchanged.
namespace Zenritro.ZENLELIX.Business.BL
{
    internal static class Z
    {
        internal static string a(string value)
        {
            return value;
        }
    }
}
