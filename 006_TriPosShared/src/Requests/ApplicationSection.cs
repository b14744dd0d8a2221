namespace TriPos.Shared.Requests
{
	using System;

	using TriPos.Shared.Common;
	using TriPos.Shared.Utilities;

	public class ApplicationSection : CloneShallowBase<ApplicationSection>
	{
		private const string triPosName = "triPOS";

		/// <summary>
		/// Reads the hosting mode and the assembly's informational version, so the values depend on
		/// the running environment.
		/// </summary>
		public ApplicationSection()
			: this(EnvironmentUtility.IsCloud(), AssemblyUtility.GetAssemblyInformationalVersion())
		{
		}

		/// <summary>
		/// Lets callers pass both values instead of reading them from the environment.
		/// </summary>
		public ApplicationSection(bool isCloud, string triPosVersion)
		{
			this.TriPosVersion = triPosVersion;
			this.TriPosName = this.CreateTriPosProductName(isCloud);
		}

		/// <summary>
		/// This is the Unique ID of the Application.
		/// Example: 4BE62C88-8ADC-461e-A0C4-52D6A335D7E4
		/// </summary>
		public string ApplicationId { get; set; }

		/// <summary>
		/// Name of the Application using TriPOS.
		/// </summary>
		public string ApplicationName { get; set; }

		/// <summary>
		/// Version of the Application using triPOS.
		/// Example: 2.1.143.0
		/// </summary>
		public string ApplicationVersion { get; set; }

		/// <summary>
		/// The name of the TriPOS Product.
		/// Example: triPOS Direct or triPOS Cloud
		/// </summary>
		public string TriPosName { get; }

		/// <summary>
		/// The version of the TriPOS Product.
		/// Example: 2.1.140.0
		/// </summary>
		public string TriPosVersion { get; }

		/// <summary>
		/// Gives "triPOS Cloud" when isCloud is true, otherwise "triPOS Direct". Name and version
		/// are get-only, so both stay fixed after construction.
		/// </summary>
		private string CreateTriPosProductName(bool isCloud)
		{
			if (isCloud)
			{
				return this.TriPosCloudName();
			}

			return this.TriPosDirectName();
		}

		private string TriPosCloudName()
		{
			return triPosName + " Cloud";
		}

		private string TriPosDirectName()
		{
			return triPosName + " Direct";
		}
	}
}
