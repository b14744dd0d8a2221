using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TriPos.Shared.Logging
{
    public class TriPosAssemblyInformation
    {
        /// <summary>
        /// The assembly that contains this code, fetched again on every access.
        /// </summary>
        public static Assembly TriPosAssembly { get { return Assembly.GetExecutingAssembly(); } }

        public static String GetAssemblyInformation()
        {
            var triPosAttributes = TriPosAssembly.GetCustomAttributes();
            var product = string.Empty;
            var version = GetInfomationVersionOfTripos();
            var copyRight = string.Empty;

            foreach (var attribute in triPosAttributes)
            {
                var assemblyProductAttribute = attribute as AssemblyProductAttribute;
                if (assemblyProductAttribute != null)
                {
                    product = assemblyProductAttribute.Product;
                }
                var assemblyCopyrightAttribute = attribute as AssemblyCopyrightAttribute;
                if (assemblyCopyrightAttribute != null)
                {
                    copyRight = assemblyCopyrightAttribute.Copyright;
                }
            }
            //Get date of build.  try/catch to mask any error.
            var date = DateTime.MinValue;
            // On failure the date stays DateTime.MinValue and is formatted like any other date.
            try { date = GetBuildDateTime(); } catch (Exception) { } //Ignore error
            return $"{product} v{version} ({date.ToString("dd MMM yyyy")}){Environment.NewLine}{copyRight}{Environment.NewLine}";
        }

        static DateTime GetBuildDateTime()
        {
            const int peHeaderOffset = 60;
            const int peSignatureLength = 4;
            using (var s = new FileStream(Assembly.GetExecutingAssembly().Location, FileMode.Open, FileAccess.Read))
            {
                var b = new byte[4];
                // Reads the Int32 stored at byte 60 with BitConverter, then skips the 4-byte
                // signature found at that offset to reach the COFF header.
                s.Seek(peHeaderOffset, SeekOrigin.Begin);
                s.Read(b, 0, b.Length);
                var i = BitConverter.ToInt32(b, 0);
                s.Seek(i + peSignatureLength, SeekOrigin.Begin);
                // The buffer size comes from the marshaled CoffHeader, 20 bytes with Pack = 1.
                var headerBytes = new byte[Marshal.SizeOf(typeof(CoffHeader))];
                s.Read(headerBytes, 0, headerBytes.Length);
                var header = ByteArrayToStructure<CoffHeader>(headerBytes, 0);
                var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // TimeDateStamp counts seconds since the Unix epoch, so the result is a UTC
                // DateTime.
                dt = dt.AddSeconds(header.TimeDateStamp);
                return dt;
            }
        }

        /// <summary>
        /// Throws ArgumentException when the buffer is shorter than the marshaled size of T;
        /// otherwise copies that many bytes from sourceIndex into unmanaged memory, marshals them
        /// into a new T and frees the memory.
        /// </summary>
        private static T ByteArrayToStructure<T>(byte[] source, int sourceIndex)
        {
            var type = typeof(T);
            var size = Marshal.SizeOf(type);
            if (source.Length < size)
            {
                throw new ArgumentException("Source buffer does not contain enough data for " + type.Name);
            }
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(source, sourceIndex, buffer, size);
            var result = (T)Marshal.PtrToStructure(buffer, type);
            Marshal.FreeHGlobal(buffer);
            return result;
        }

        public static string GetInfomationVersionOfTripos()
        {
          return FileVersionInfo.GetVersionInfo(TriPosAssembly.Location).ProductVersion;
        }

        /// <summary>
        /// Field order and widths must match the on-disk header, 2+2+4+4+4+2+2 bytes, and Pack = 1
        /// keeps padding out from between them.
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
