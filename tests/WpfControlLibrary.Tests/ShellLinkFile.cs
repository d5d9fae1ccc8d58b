using System;
using System.IO;
using System.Text;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl.Tests
{
	/// <summary>
	/// Writes small shortcut files in the Shell Link (.lnk) binary format for the tests.
	/// </summary>
	internal static class ShellLinkFile
	{
		/// <summary>
		/// Writes a link whose LinkInfo holds target as its local path (no LinkInfo when null),
		/// with iconFile as its icon location string (none when null) and iconIndex.
		/// </summary>
		internal static void Write(string path, string target, string iconFile, int iconIndex)
		{
			using (var writer = new BinaryWriter(File.Create(path)))
			{
				uint flags = 0x80 | (target != null ? 0x02u : 0) | (iconFile != null ? 0x40u : 0);
				writer.Write(0x4C);
				writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
				writer.Write(flags);
				// File attributes, times and size, then the icon index at 0x38.
				writer.Write(new byte[0x38 - 0x18]);
				writer.Write(iconIndex);
				// Show command, hot key and reserved fields.
				writer.Write(new byte[0x4C - 0x3C]);
				if (target != null)
				{
					byte[] localBasePath = Encoding.Default.GetBytes(target + "\0");
					const int volumeIdOffset = 0x1C;
					const int localBasePathOffset = volumeIdOffset + 0x11;
					writer.Write(localBasePathOffset + localBasePath.Length + 1);
					writer.Write(0x1C);
					writer.Write(1);
					writer.Write(volumeIdOffset);
					writer.Write(localBasePathOffset);
					writer.Write(0);
					writer.Write(localBasePathOffset + localBasePath.Length);
					// VolumeID: size, fixed drive, serial number, label offset, empty label.
					writer.Write(0x11);
					writer.Write(3);
					writer.Write(0);
					writer.Write(0x10);
					writer.Write((byte)0);
					writer.Write(localBasePath);
					// Empty common path suffix.
					writer.Write((byte)0);
				}
				if (iconFile != null)
				{
					writer.Write((ushort)iconFile.Length);
					writer.Write(Encoding.Unicode.GetBytes(iconFile));
				}
				// Terminal block.
				writer.Write(0);
			}
		}
	}
}
