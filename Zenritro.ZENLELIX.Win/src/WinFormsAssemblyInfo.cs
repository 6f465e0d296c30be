using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle(AssemblyInfoGlobal.Title)]
[assembly: AssemblyDescription(AssemblyInfoGlobal.AssemblyDescription)]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyProduct(AssemblyInfoGlobal.Product)]
[assembly: AssemblyCopyright(AssemblyInfoGlobal.Copyright)]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion(AssemblyInfoGlobal.Version)]
[assembly: AssemblyFileVersion(AssemblyInfoGlobal.Version)]
[assembly: InternalsVisibleTo("Zenritro.ZENLELIX.Tests")]
