using System.Collections.Generic;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// Static class to contain the Host Processor name conversion table
	/// </summary>
	public static class HostProcessorNames
	{
		/// <summary>
		/// Predefined host processors names and their specific values
		/// </summary>
		public static Dictionary<string, ProcessorName> ProcessorNameList { get; } = new Dictionary<string, ProcessorName>
		{
			{ "GLOBAL_EAST_TEST", ProcessorName.Global },
			{ "GLOBAL_EAST_PROD", ProcessorName.Global },
			{ "PAYMENTECH_TEST", ProcessorName.Paymentech },
			{ "PAYMENTECH_PROD", ProcessorName.Paymentech },
			{ "TSYS_TEST", ProcessorName.TSYS },
			{ "TSYS_PROD", ProcessorName.TSYS },
			{ "FDC_NASHVILLE_TEST", ProcessorName.FDCNashville },
			{ "FDC_NASHVILLE_PROD", ProcessorName.FDCNashville },
			{ "FDC_CANADA_TEST", ProcessorName.FDCCanada },
			{ "FDC_CANADA_PROD", ProcessorName.FDCCanada },
			{ "GALLARIA_TEST", ProcessorName.Gallaria },
			{ "GALLARIA_PROD", ProcessorName.Gallaria },
			{ "GALLARIA_PWS_TEST", ProcessorName.GallariaPws },
			{ "GALLARIA_PWS_PROD", ProcessorName.GallariaPws },
			{ "GALLARIA_STORECARD_TEST", ProcessorName.GallariaStoreCard },
			{ "GALLARIA_STORECARD_PROD", ProcessorName.GallariaStoreCard },
			{ "GALLARIA_EWS_TEST", ProcessorName.GallariaEws },
			{ "GALLARIA_EWS_PROD", ProcessorName.GallariaEws },
			{ "PAYMETRIC_TEST", ProcessorName.Paymetric },
			{ "PAYMETRIC_PROD", ProcessorName.Paymetric },
			{ "FDC_GIFTCARD_TEST", ProcessorName.FDCGift },
			{ "FDC_GIFTCARD_PROD", ProcessorName.FDCGift }
		};
	}
}
