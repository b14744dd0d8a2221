/*
 * Describes one file in a disk download list: JSON supplies its path and version string, and the
 * file name is derived from the path so it can be matched against items that carry only a name.
 */
using System.Runtime.Serialization;

namespace TriPos.PinPads.Common
{
    /// <summary>
    ///     This class is used for serialization - property names must match up with the gateway
    /// </summary>
    [DataContract(Name = "file")]
    public class DiskFileDownloadItem : IDiskFileDownloadItem
    {
        /// <summary>
        /// Name is the last segment of Path, e.g. sub/app.bin gives app.bin; assigned values are
        /// discarded.
        /// </summary>
        public string Name {
            get
            {
                var fileInfo = new System.IO.FileInfo(this.Path);
                return fileInfo.Name;
            }
            set
            {
            }
        }
        [DataMember(Name = "path", IsRequired = true)]
        public string Path { get; set; }

        [DataMember(Name = "version", IsRequired = true)]
        public string VersionBacker { get; set; }

        /// <summary>
        /// Parsed anew on every read, so a malformed version string throws here.
        /// </summary>
        public System.Version Version { get { return new System.Version(VersionBacker); } }

        /// <summary>
        /// Any IFileDownloadItem with the same case-sensitive Name and an equal Version counts as
        /// equal, resource items included.
        /// </summary>
        public override bool Equals(object obj)
        {
            var fileDownloadItem = obj as IFileDownloadItem;
            if (fileDownloadItem == null)
            {
                return false;
            }

            if (Name != fileDownloadItem.Name)
            {
                return false;
            }

            if (Version != fileDownloadItem.Version)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is okay
            {
                var hash = 17;
                hash = hash * 23 + Name.GetHashCode();
                hash = hash * 23 + Version.GetHashCode();
                return hash;
            }
        }
    }
}
