using System.IO;
using System.Runtime.InteropServices;

namespace TriPos.PinPads.WriteFile
{
    /// <summary>
    /// Writes key/value pairs into a Windows INI file using the kernel32 profile API.
    /// </summary>
    public class VeriFoneIniFileBuilder
    {
        private readonly string Path;
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string Section,
            string Key, string Value, string FilePath);

        public VeriFoneIniFileBuilder(string IniPath = null)
        {
            // The path is made absolute at construction, since a bare file name given to the
            // profile API would not resolve against the current directory. Without a path the
            // builder writes PreferredAIDs.INI, the file its callers write.
            Path = new FileInfo(IniPath ?? "PreferredAIDs.INI").FullName.ToString();
        }



        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <param name="Section"></param>
        /// Section name
        /// <param name="Key"></param>
        /// Key Name
        /// <param name="Value"></param>
        /// Value Name
        public void Write(string Key, string Value, string Section)
        {
            // The argument order differs from Write: the API takes the section first.
            WritePrivateProfileString(Section, Key, Value, Path);
        }
    }
}
