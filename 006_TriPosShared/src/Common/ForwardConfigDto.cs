using System.Xml.Serialization;
using Newtonsoft.Json;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// Describes the configuration for store-and-forward Forwardings.
	/// </summary>
	public class ForwardConfigDto
	{
		/// <summary>
		/// Gets or sets the backing <see cref="ForwardConfigDto.ForwardMode">forward mode</see>.
		/// </summary>
		[XmlElement("forwardMode", IsNullable = true)]
		public string ForwardModeBacking { get; set; }

		/// <summary>
		/// Gets the <see cref="StoreForwardModeDto">forward mode</see>.
		/// </summary>
		public StoreForwardModeDto ForwardMode { get { return this.ForwardModeBacking.ToEnumOrDefault(StoreForwardModeDto.PerRequest, true); } }
	}
}
