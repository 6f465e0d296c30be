// Stand-in for the obfuscator's string lookup, whose class is missing: it decodes nothing and
// returns the key it is given unchanged.
namespace Zenritro.ZENLELIX.ModelCP2.Constants
{
    public static class NameResolver
    {
        public static string ReturnString(string key)
        {
            return key;
        }
    }
}
