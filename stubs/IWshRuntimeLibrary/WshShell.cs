// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which does not exist
// off Windows. It holds only the members the control library calls and reads and writes the
// shortcut files itself: .url files as text, .lnk files in the Shell Link binary format.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
	/// <summary>
	/// A shell link (.lnk) shortcut.
	/// </summary>
	public interface IWshShortcut
	{
		string TargetPath { get; }

		/// <summary>
		/// "icon file,icon index"; ",icon index" when the link names no icon file.
		/// </summary>
		string IconLocation { get; }

		/// <summary>
		/// The full path of the shortcut file itself.
		/// </summary>
		string FullName { get; }
	}

	/// <summary>
	/// An Internet shortcut (.url).
	/// </summary>
	public interface IWshURLShortcut
	{
		string TargetPath { get; set; }

		void Save();
	}

	/// <summary>
	/// The shell object that opens shortcuts.
	/// </summary>
	public class WshShellClass
	{
		/// <summary>
		/// Opens the shortcut at PathLink: an IWshURLShortcut for a .url path, an IWshShortcut read
		/// from the existing file for any other path.
		/// </summary>
		public object CreateShortcut(string PathLink)
		{
			if (string.Equals(Path.GetExtension(PathLink), ".url", StringComparison.OrdinalIgnoreCase))
			{
				return new UrlShortcut(PathLink);
			}
			return new ShellLink(PathLink);
		}
	}

	internal class UrlShortcut : IWshURLShortcut
	{
		private const string SectionName = "[InternetShortcut]";
		private const string UrlKey = "URL=";
		private readonly string m_path;

		public UrlShortcut(string path)
		{
			m_path = path;
			TargetPath = string.Empty;
			if (!File.Exists(path))
			{
				return;
			}
			bool inSection = false;
			foreach (string line in File.ReadAllLines(path))
			{
				string text = line.Trim();
				if (text.StartsWith("["))
				{
					inSection = string.Equals(text, SectionName, StringComparison.OrdinalIgnoreCase);
				}
				else if (inSection && text.StartsWith(UrlKey, StringComparison.OrdinalIgnoreCase))
				{
					TargetPath = text.Substring(UrlKey.Length);
					break;
				}
			}
		}

		public string TargetPath { get; set; }

		public void Save()
		{
			File.WriteAllText(m_path, SectionName + "\r\n" + UrlKey + TargetPath + "\r\n");
		}
	}

	/// <summary>
	/// Reads the parts of a Shell Link (.lnk) file that IWshShortcut exposes.
	/// </summary>
	internal class ShellLink : IWshShortcut
	{
		private const int HeaderSize = 0x4C;
		private const uint HasLinkTargetIdList = 0x01;
		private const uint HasLinkInfo = 0x02;
		private const uint IsUnicode = 0x80;
		private const uint VolumeIdAndLocalBasePath = 0x01;
		// The string data after the link info, in file order; the flag of each says it is present.
		private static readonly uint[] s_stringFlags = { 0x04, 0x08, 0x10, 0x20, 0x40 };
		private const uint HasIconLocation = 0x40;

		public ShellLink(string path)
		{
			FullName = Path.GetFullPath(path);
			byte[] data = File.ReadAllBytes(path);
			if (data.Length < HeaderSize || BitConverter.ToInt32(data, 0) != HeaderSize)
			{
				throw new InvalidDataException("Not a shell link: " + path);
			}
			uint flags = BitConverter.ToUInt32(data, 0x14);
			int iconIndex = BitConverter.ToInt32(data, 0x38);
			int offset = HeaderSize;
			if ((flags & HasLinkTargetIdList) != 0)
			{
				offset += 2 + BitConverter.ToUInt16(data, offset);
			}

			TargetPath = string.Empty;
			if ((flags & HasLinkInfo) != 0)
			{
				TargetPath = ReadLocalPath(data, offset);
				offset += BitConverter.ToInt32(data, offset);
			}

			string iconFile = string.Empty;
			bool unicode = (flags & IsUnicode) != 0;
			foreach (uint stringFlag in s_stringFlags)
			{
				if ((flags & stringFlag) == 0)
				{
					continue;
				}
				int count = BitConverter.ToUInt16(data, offset);
				int length = unicode ? count * 2 : count;
				string value = (unicode ? Encoding.Unicode : Encoding.Default).GetString(data, offset + 2, length);
				offset += 2 + length;
				if (stringFlag == HasIconLocation)
				{
					iconFile = value;
				}
			}
			IconLocation = iconFile + "," + iconIndex;
		}

		public string TargetPath { get; private set; }

		public string IconLocation { get; private set; }

		public string FullName { get; private set; }

		/// <summary>
		/// The target's local path from the LinkInfo structure at offset: its local base path
		/// followed by its common path suffix, Unicode where the structure carries them so.
		/// </summary>
		private static string ReadLocalPath(byte[] data, int offset)
		{
			int headerSize = BitConverter.ToInt32(data, offset + 4);
			uint linkInfoFlags = BitConverter.ToUInt32(data, offset + 8);
			if ((linkInfoFlags & VolumeIdAndLocalBasePath) == 0)
			{
				return string.Empty;
			}
			if (headerSize >= 0x24)
			{
				return ReadString(data, offset + BitConverter.ToInt32(data, offset + 0x1C), true)
					+ ReadString(data, offset + BitConverter.ToInt32(data, offset + 0x20), true);
			}
			return ReadString(data, offset + BitConverter.ToInt32(data, offset + 0x10), false)
				+ ReadString(data, offset + BitConverter.ToInt32(data, offset + 0x18), false);
		}

		/// <summary>
		/// A NUL-terminated string starting at offset.
		/// </summary>
		private static string ReadString(byte[] data, int offset, bool unicode)
		{
			int step = unicode ? 2 : 1;
			int end = offset;
			while (data[end] != 0 || (unicode && data[end + 1] != 0))
			{
				end += step;
			}
			return (unicode ? Encoding.Unicode : Encoding.Default).GetString(data, offset, end - offset);
		}
	}
}
