using System;
using System.IO;
using Xunit;

// The tests open WinForms windows; Mono's WinForms is not safe to drive from parallel test classes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norsavex.Tests
{
	static class TestData
	{
		/// <summary>
		/// The client keeps its address book, history and window state under the user's
		/// application data; the tests get a folder of their own instead.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void KeepOffTheUsersFiles() =>
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Norsavex.Tests " + Guid.NewGuid())).FullName);
	}
}

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute { }
}
