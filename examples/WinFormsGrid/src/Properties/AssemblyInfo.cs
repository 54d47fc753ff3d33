using System.Reflection;

[assembly: AssemblyTitle("WinForms Grid")]
[assembly: AssemblyProduct("WinForms Grid")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
