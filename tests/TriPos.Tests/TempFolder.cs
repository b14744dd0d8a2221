/*
 * Gives a test its own uniquely named folder under the temp path, builds paths in it, optionally
 * writes text to them, and deletes the folder and its contents on Dispose.
 */
using System;
using System.IO;

namespace TriPos.Tests
{
    /// <summary>A fresh folder under the system temp path, deleted on Dispose.</summary>
    public sealed class TempFolder : IDisposable
    {
        public string Path { get; } = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tripos-tests-" + Guid.NewGuid().ToString("N"))).FullName;

        public string File(string name, string text = null)
        {
            var path = System.IO.Path.Combine(Path, name);
            // With null text only the path is returned; no file is created.
            if (text != null) System.IO.File.WriteAllText(path, text);
            return path;
        }

        public void Dispose() => Directory.Delete(Path, true);
    }
}
