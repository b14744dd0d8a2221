using System;
using Newtonsoft.Json;
using TriPos.Shared.Models;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class contains Contactless ICC EMV results as a PAN which may require additional Track2 data.
	/// </summary>
	public class EncryptedContactlessIccCardData : ContactlessIccCardData
	{
		/// <summary>
		/// Always true for this type, so callers treat it as needing the non-EMV Track 2 processing
		/// path.
		/// </summary>
		public override Boolean HasNonEmvTrack2Data()
		{
			return true;
		}

		/// <summary>
		/// Gets or sets the encrypted data read from the card.
		/// </summary>
		public string EncryptedData { get; set; }

		/// <summary>
		/// Gets or sets the Key Serial Number used to encrypt the encrypted data.
		/// </summary>
		public string EncryptedDataKsn { get; set; }

		/// <summary>
		/// Gets or sets the encryption used for the <see cref="EncryptedData"/>.
		/// </summary>
		public EmvDataEncryption Encryption { get; set; }

		/// <summary>
		/// Gets (from EMV Tags) the Track2Equivalent string and masks Account Number.
		/// </summary>
		public string MaskedTrack2Equivalent { get { return this.Track2Equivalent.MaskTrack2AccountNumber(); } }
	}
}
