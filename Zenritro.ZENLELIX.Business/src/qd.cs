// Stand-in for the obfuscator's string lookup, whose class is missing: it decodes nothing and
// returns the key it is given unchanged.
internal static class qd
{
    public static string a(string key, int seed)
    {
        return key;
    }
}
