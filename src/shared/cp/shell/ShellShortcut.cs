/*
 * Writes a Shell Link (.lnk) file byte by byte. Set the properties first; Save then writes the
 * header, a LinkInfo block with Path in ANSI and UTF-16, the optional strings and a closing zero.
 * The same flags value builds the header and picks the strings that follow.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace cp.shared.utils.shell
{
    /// <summary>
    /// 写出一个 Shell Link (.lnk) 文件：目标以 LinkInfo 的本地路径给出，另带工作目录和图标位置。
    /// </summary>
    public class ShellShortcut
    {
        /// <summary>
        /// These are bits of the header's flags; HasLinkInfo and IsUnicode are always set, so the
        /// strings are UTF-16.
        /// </summary>
        const int HasLinkInfo = 0x02, HasWorkingDir = 0x10, HasIconLocation = 0x40, IsUnicode = 0x80;
        static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        readonly string linkPath;

        public ShellShortcut(string linkPath)
        {
            this.linkPath = linkPath;
        }

        public string Path { get; set; }

        public string WorkingDirectory { get; set; }

        public string IconPath { get; set; }

        public int IconIndex { get; set; }

        public ProcessWindowStyle WindowStyle { get; set; }

        public void Save()
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(linkPath)))
            {
                int flags = HasLinkInfo | IsUnicode;
                flags |= string.IsNullOrEmpty(WorkingDirectory) ? 0 : HasWorkingDir;
                flags |= string.IsNullOrEmpty(IconPath) ? 0 : HasIconLocation;
                // ShellLinkHeader
                writer.Write(0x4C);
                // The header written from here is 4+16+4+4+24+4+4+4+12 = 76 bytes, which equals
                // the leading 0x4C.
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                // The attribute value depends on whether Path is a directory. The size is recorded
                // only for an existing file, otherwise 0.
                writer.Write(Directory.Exists(Path) ? 0x10 : 0x80);
                long now = DateTime.Now.ToFileTime();
                writer.Write(now);
                writer.Write(now);
                writer.Write(now);
                writer.Write(File.Exists(Path) ? (int)new FileInfo(Path).Length : 0);
                writer.Write(IconIndex);
                // Maximized and Minimized map to their own show values; every other style becomes
                // 1.
                writer.Write(WindowStyle == ProcessWindowStyle.Maximized ? 3 : WindowStyle == ProcessWindowStyle.Minimized ? 7 : 1);
                writer.Write(new byte[12]);
                WriteLinkInfo(writer);
                // The strings must follow LinkInfo in flag order: working directory first, then
                // icon location.
                if ((flags & HasWorkingDir) != 0)
                {
                    WriteString(writer, WorkingDirectory);
                }
                if ((flags & HasIconLocation) != 0)
                {
                    WriteString(writer, IconPath);
                }
                // TerminalBlock
                writer.Write(0);
            }
        }

        void WriteLinkInfo(BinaryWriter writer)
        {
            byte[] volumeId = new byte[0x14];
            BitConverter.GetBytes(volumeId.Length).CopyTo(volumeId, 0);
            BitConverter.GetBytes(3).CopyTo(volumeId, 4); // DRIVE_FIXED
            BitConverter.GetBytes(0x10).CopyTo(volumeId, 12);
            byte[] ansiPath = Encoding.Default.GetBytes(Path + "\0");
            byte[] unicodePath = Encoding.Unicode.GetBytes(Path + "\0");
            const int headerSize = 0x24;
            // Offsets count from the start of LinkInfo. For C:\a with a single-byte code page:
            // base 56, suffix 61, Unicode path 62, Unicode suffix 72, size 74.
            int localBasePathOffset = headerSize + volumeId.Length;
            int suffixOffset = localBasePathOffset + ansiPath.Length;
            int unicodeOffset = suffixOffset + 1;
            writer.Write(unicodeOffset + unicodePath.Length + 2);
            writer.Write(headerSize);
            writer.Write(1); // VolumeIDAndLocalBasePath
            writer.Write(headerSize);
            writer.Write(localBasePathOffset);
            writer.Write(0);
            writer.Write(suffixOffset);
            writer.Write(unicodeOffset);
            // This points at the closing zero short, an empty UTF-16 suffix.
            writer.Write(unicodePath.Length + unicodeOffset);
            writer.Write(volumeId);
            writer.Write(ansiPath);
            writer.Write((byte)0);
            writer.Write(unicodePath);
            writer.Write((short)0);
        }

        static void WriteString(BinaryWriter writer, string value)
        {
            // A string is a 16-bit character count followed by UTF-16 units, with no terminator.
            writer.Write((ushort)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }
    }
}
