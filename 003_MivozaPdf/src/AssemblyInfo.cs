using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Mivoza.Pdf.Pcl")]
[assembly: AssemblyDescription("Mivoza.Pdf provides functionality for automated PDF files creation and modification. No additional components are required to use Mivoza.Pdf.")]
[assembly: AssemblyConfiguration("Debug")]
[assembly: AssemblyCompany("Mivoza.Pdf")]
[assembly: AssemblyProduct("Mivoza.Pdf.Pcl")]
[assembly: AssemblyCopyright("http://www.vendor.example/pdf-library/")]
[assembly: ComVisibleAttribute(false)]
[assembly: AssemblyVersion("8.3.2.1")]
