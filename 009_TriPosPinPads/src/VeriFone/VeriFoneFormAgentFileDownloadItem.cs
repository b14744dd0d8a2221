/*
 * Two serializable descriptions of a file sent to a VeriFone form agent: one names a resource
 * file, the other points at a file on disk and takes its name from that path. Both map to a data
 * contract element "file" with required version and package members and an optional type member.
 * Version is parsed from the version string on each read. Equality and hashing use version,
 * package and type only.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace TriPos.PinPads.VeriFone
{
    using Common;

    [DataContract(Name = "file")]
    public class VeriFoneFormAgentResourceFileDownloadItem : IVeriFoneFormAgentFileDownloadItem
    {
        [DataMember(Name = "name", IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Name = "version", IsRequired = true)]
        public string VersionBacker { get; set; }
        /// <summary>
        /// A new Version is parsed on every read, so a null or malformed VersionBacker throws here,
        /// and also in Equals and GetHashCode, which read this property.
        /// </summary>
        public Version Version
        {
            get { return new Version(VersionBacker); }
        }

        [DataMember(Name = "package", IsRequired = true)]
        public string Package { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a Type left at its default value is left out of the
        /// serialized output.
        /// </summary>
        [DataMember(Name = "type", IsRequired = false, EmitDefaultValue = false)]
        public VeriFoneFormAgentFileDownloadItemType Type { get; set; }

        /// <summary>
        /// Name is not compared, so two items that differ only in name are equal. The 'as' cast
        /// means a resource item never equals a disk item. Version is compared with Version's
        /// operators, which compare values rather than references.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as VeriFoneFormAgentResourceFileDownloadItem;

            if (other == null)
            {
                return false;
            }

            if (this.Version != other.Version)
            {
                return false;
            }

            if (this.Package != other.Package)
            {
                return false;
            }

            if (this.Type != other.Type)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the same three members that Equals compares, so equal items produce equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;

            hash = hash * 23 + this.Version.GetHashCode();
            hash = hash * 23 + this.Package.GetHashCode();
            hash = hash * 23 + this.Type.GetHashCode();

            return hash;
        }

    }

    [DataContract(Name = "file")]
    public class VeriFoneFormAgentDiskFileDownloadItem : IVeriFoneFormAgentFileDownloadItem, IDiskFileDownloadItem
    {
        /// <summary>
        /// Name is taken from the last segment of Path, so "C:\forms\a.frm" gives "a.frm". Assigned
        /// values are discarded, and Name has no DataMember, so it is never serialized.
        /// </summary>
        public string Name
        {
            get {
                var fileInfo = new FileInfo(Path);
                return fileInfo.Name;
            }
            set { }
        }

        [DataMember(Name = "path", IsRequired = true)]
        public string Path { get; set; }

        [DataMember(Name = "version", IsRequired = true)]
        public string VersionBacker { get; set; }
        public Version Version
        {
            get { return new Version(VersionBacker); }
        }

        [DataMember(Name = "package", IsRequired = true)]
        public string Package { get; set; }

        [DataMember(Name = "type", IsRequired = false, EmitDefaultValue = false)]
        public VeriFoneFormAgentFileDownloadItemType Type { get; set; }

        /// <summary>
        /// As in the resource item, the identifying member (here Path) is left out of the
        /// comparison, so equality rests on version, package and type.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as VeriFoneFormAgentDiskFileDownloadItem;

            if (other == null)
            {
                return false;
            }

            if (this.Version != other.Version)
            {
                return false;
            }

            if (this.Package != other.Package)
            {
                return false;
            }

            if (this.Type != other.Type)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;

            hash = hash * 23 + this.Version.GetHashCode();
            hash = hash * 23 + this.Package.GetHashCode();
            hash = hash * 23 + this.Type.GetHashCode();

            return hash;
        }
    }
}
