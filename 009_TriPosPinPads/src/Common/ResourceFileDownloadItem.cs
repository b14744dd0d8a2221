/*
 * Describes one file in an embedded download list by name and version string, with no path. Its
 * equality and hashing follow the disk item's rules, so a resource item and a disk item with the
 * same name and version compare equal from either side.
 */
using System.Runtime.Serialization;

namespace TriPos.PinPads.Common
{
    /// <summary>
    ///     This class is used for serialization - property names must match up with the gateway
    /// </summary>
    [DataContract(Name = "file")]
    public class ResourceFileDownloadItem : IFileDownloadItem
    {
        [DataMember(Name = "name", IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Name = "version", IsRequired = true)]
        public string VersionBacker { get; set; }

        /// <summary>
        /// Parsed anew on every read; a malformed or null VersionBacker throws here.
        /// </summary>
        public System.Version Version { get { return new System.Version(VersionBacker); } }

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
                // Combines the two hashes as (17·23 + name)·23 + version, wrapping on overflow; a
                // null Name throws.
                hash = hash * 23 + Name.GetHashCode();
                hash = hash * 23 + Version.GetHashCode();
                return hash;
            }
        }
    }
}
