using System;
using System.IO;
using Xunit;

// The library keeps singletons over one data folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl.Tests
{
	/// <summary>
	/// Points LocalApplicationData (XDG_DATA_HOME under Mono) at a temporary folder before the
	/// library first reads it, so no test writes into the real user profile.
	/// </summary>
	internal static class TestProfile
	{
		/// <summary>
		/// The library's data folder: DisplayCount.dat and FavoritesOrder.dat live here.
		/// </summary>
		internal static readonly string DataFolder;

		/// <summary>
		/// Runs before any member of this class is used.
		/// </summary>
		static TestProfile()
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewFolder());
			DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Pelvitia\TouchLauncher");
		}

		/// <summary>
		/// A new empty folder under the temporary folder.
		/// </summary>
		internal static string NewFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "WpfControlLibrary.Tests", Path.GetRandomFileName());
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
