using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TriPos.Shared.Logging
{
    public class TriPosAssemblyInformation
    {
        public static Assembly TriPosAssembly => Assembly.GetEntryAssembly();

        public static string GetAssemblyInformation()
        {
            var attribs = TriPosAssembly.GetCustomAttributes();
            string product = string.Empty;
            string version = GetInfomationVersionOfTripos();
            string cr = string.Empty;

            foreach (var attrib in attribs)
            {
                switch (attrib)
                {
                    case AssemblyProductAttribute ap:
                        product = ap.Product;
                        break;
                    case AssemblyCopyrightAttribute ac:
                        cr = ac.Copyright;
                        break;
                }
            }

            var buildDateTime = DateTime.MinValue;

            try
            {
                buildDateTime = GetBuildDateTime();
            }
            catch (Exception)
            {
            }

            return $"{product} v{version} ({buildDateTime.ToString("dd MMM yyyy")}){Environment.NewLine}{cr}" +
                   $"{Environment.NewLine}";
        }

        private static DateTime GetBuildDateTime()
        {
            using (var fs = new FileStream(Assembly.GetEntryAssembly().Location, FileMode.Open, FileAccess.Read))
            {
                byte[] bytes = new byte[4];

                // Get the pointer to the COFF header
                fs.Seek(0x3C, SeekOrigin.Begin);
                fs.Read(bytes, 0, bytes.Length);
                // In the PE format, this value at offset 0x3C is the file offset of the 4-byte PE
                // signature; the seek below adds 4 to skip it and land on the COFF file header.
                var headerPointer = BitConverter.ToInt32(bytes, 0);

                // Get the  Link Time
                fs.Seek(headerPointer + 4, SeekOrigin.Begin);

                // Sized by the marshaled CoffHeader layout, 20 bytes with Pack = 1
                // (2+2+4+4+4+2+2).
                byte[] coffHeader = new byte[Marshal.SizeOf(typeof(CoffHeader))];

                fs.Read(coffHeader, 0, coffHeader.Length);
                var coffHeaderBuffer = ByteArrayToStructure<CoffHeader>(coffHeader, 0);

                DateTime linkTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // TimeDateStamp counts seconds from the epoch value above, so a stamp of 86400
                // gives one day later.
                linkTime = linkTime.AddSeconds(coffHeaderBuffer.TimeDateStamp);

                return linkTime;
            }
        }

        /// <summary>
        /// Copies the bytes into unmanaged memory and marshals them into a new T by its sequential
        /// layout, throwing ArgumentException when the buffer is shorter than the marshaled size.
        /// </summary>
        private static T ByteArrayToStructure<T>(byte[] source, int sourceIndex)
        {
            var t = typeof(T);
            var size = Marshal.SizeOf(t);

            if (source.Length < size)
                throw new ArgumentException("Source buffer does not contain enough data for " + t.Name);

            var ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(source, sourceIndex, ptr, size);
            var obj = (T) Marshal.PtrToStructure(ptr, t);
            Marshal.FreeHGlobal(ptr);
            return obj;
        }

        /// <summary>
        /// Reads ProductVersion from the file's version resource rather than the assembly's version
        /// attribute.
        /// </summary>
        public static string GetInfomationVersionOfTripos()
        {
            return FileVersionInfo.GetVersionInfo(TriPosAssembly.Location).ProductVersion;
        }

        /// <summary>
        /// Packed so its fields sit back to back and line up with the 20-byte COFF header read from
        /// the file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private class CoffHeader
        {
            public ushort Machine { get; set; }

            public ushort NumberOfSections { get; set; }

            public uint TimeDateStamp { get; set; }

            public uint PointerToSymbolTable { get; set; }

            public uint NumberOfSymbols { get; set; }

            public ushort SizeOfOptionalHeader { get; set; }

            public ushort Characteristics { get; set; }
        }
    }
}
