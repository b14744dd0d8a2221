/*
 * Carries fleet card data. It holds a numeric flag and the driver, vehicle, odometer, licence,
 * user, department, job, trailer and employee values as strings. It also holds prompt and
 * restriction codes, two extra prompted values, optional enhanced data, and an odometer print
 * flag.
 */
namespace TriPos.Shared.Models
{
	public class FleetDto
	{
	    public int FleetFlag { get; set; }
		public string FleetDriverNumber { get; set; }
		public string FleetVehicleNumber { get; set; }
		public string FleetVehicleID { get; set; }
		public string FleetOdometer { get; set; }
		public string FleetDriverLicenseNumber { get; set; }
		public string FleetUserID { get; set; }
		public string FleetDepartmentNumber { get; set; }
		public string FleetJobNumber { get; set; }
		public string FleetData { get; set; }
		public string FleetServiceType { get; set; }
		public string FleetPromptCode { get; set; }
		public string FleetRestrictionCode { get; set; }
		public string FleetTrailerNumber { get; set; }
		public string FleetEmployeeNumber { get; set; }
		public string FleetAdditionalPromptedData1 { get; set; }
		public string FleetAdditionalPromptedData2 { get; set; }
		public IEnhancedDataDto FleetEnhancedData { get; set; }
        public bool IsFleetOdometerPrint { get; set; }
    }
}
