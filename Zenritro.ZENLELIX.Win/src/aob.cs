// Stand-in for the obfuscator's string lookup class, which is missing: it decodes nothing and
// returns its argument unchanged.
internal static class aob
{
    internal static string a(string value, int index)
    {
        return value;
    }
}
