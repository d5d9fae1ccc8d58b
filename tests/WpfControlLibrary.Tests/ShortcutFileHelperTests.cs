/*
 * Checks how ShortcutFileHelper reads a .lnk written by ShellLinkFile: its target, whether that
 * target exists and is a file, and where its icon comes from.
 */
using System;
using System.IO;
using Xunit;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl.Tests
{
	public class ShortcutFileHelperTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own folder and the
		/// fixed name shortcut.lnk never collides.
		/// </summary>
		private readonly string m_folder = TestProfile.NewFolder();

		private string WriteLink(string target, string iconFile, int iconIndex)
		{
			string path = Path.Combine(m_folder, "shortcut.lnk");
			ShellLinkFile.Write(path, target, iconFile, iconIndex);
			return path;
		}

		[Fact]
		public void LinkToAFileGivesItsTargetAndTheTargetsIcon()
		{
			string target = Path.Combine(m_folder, "app.exe");
			File.WriteAllText(target, string.Empty);
			string link = WriteLink(target, null, -1);

			var helper = new ShortcutFileHelper(link);

			Assert.Equal(target, helper.TargetPath);
			Assert.True(helper.IsTargetFileExists);
			Assert.Equal(link, helper.LaunchPath);
			// No icon file: the leading comma takes the target, and index -1 becomes 0.
			Assert.Equal(target, helper.IconPath);
			Assert.Equal(0, helper.IconIndex);
		}

		[Fact]
		public void LinkWithoutTargetFallsBackToTheExpandedIconFile()
		{
			// The comma in the file name checks that the whole name, comma included, comes back as
			// IconPath while 5 is read as the index.
			string iconFile = Path.Combine(m_folder, "icons,set.dll");
			File.WriteAllText(iconFile, string.Empty);
			Environment.SetEnvironmentVariable("SHORTCUT_TEST_FOLDER", m_folder);
			// No target is written, so the icon file is what gets expanded from the environment
			// variable and checked for existence.
			string link = WriteLink(null, "%SHORTCUT_TEST_FOLDER%/icons,set.dll", 5);

			var helper = new ShortcutFileHelper(link);

			Assert.Equal(iconFile, helper.TargetExistingConfirmationPath);
			Assert.True(helper.IsTargetFileExists);
			Assert.Equal(iconFile, helper.IconPath);
			Assert.Equal(5, helper.IconIndex);
		}

		[Fact]
		public void LinkToAFolderExistsButIsNoFile()
		{
			var helper = new ShortcutFileHelper(WriteLink(m_folder, null, 0));

			// The target here is a folder, so IsTargetExists is true while IsTargetFileExists is
			// false.
			Assert.True(helper.IsTargetExists);
			Assert.False(helper.IsTargetFileExists);
		}
	}
}
