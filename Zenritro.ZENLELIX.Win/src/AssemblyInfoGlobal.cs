/// <summary>
/// Assembly information shared by the program's assembly attributes.
/// </summary>
internal static class AssemblyInfoGlobal
{
    public const string Title = "Zenritro.ZENLELIX.Win";
    public const string AssemblyDescription = "ZENLELIX";
    public const string Product = "ZENLELIX";
    public const string Copyright = "Copyright ©  2011";
    public const string Version = "4.4.7.0";
}
