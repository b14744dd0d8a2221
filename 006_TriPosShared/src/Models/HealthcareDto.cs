/*
 * Holds optional healthcare amounts by category plus a total. HasValues is true once any one of
 * them is set, even to zero.
 */
namespace TriPos.Shared.Models
{
	public class HealthcareDto
	{
		public decimal? Total { get; set; }
		public decimal? Clinic { get; set; }
		public decimal? Dental { get; set; }
		public decimal? Prescription { get; set; }
		public decimal? Vision { get; set; }

		public bool HasValues => (Vision.HasValue || Clinic.HasValue || Dental.HasValue || Prescription.HasValue || Total.HasValue);
	}
}
