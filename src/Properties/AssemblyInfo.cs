using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("cpclient")]
[assembly: AssemblyDescription("照片冲印客户端")]
[assembly: AssemblyProduct("照片冲印")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("tests")]

// Program.AssemblyGuid 以此命名单实例互斥量
[assembly: Guid("5c1f7e2a-8b3d-4e6f-9a1c-2d4b6e8f0a13")]

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
