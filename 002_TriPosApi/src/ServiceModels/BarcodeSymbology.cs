namespace TriPos.Api.ServiceModels
{
    using ServiceStack.DataAnnotations;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Provides the name and code for a barcode detected by the pinpad
    /// </summary>
    public class BarcodeSymbology
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        [Parameters(DefaultParam = "", Max = "40")]
        public string Name
        {
           get 
           {
               // Only non-negative codes index the shared name table; a negative code yields
               // "Unknown" instead of an index error.
               if ((int)this.Code >= 0)
               {
                   return TriPos.Shared.Common.BarcodeSymbology.Names[(int)this.Code];
               }

               return "Unknown";
           }
        }

        /// <summary>
        /// Gets or sets the symbology.
        /// </summary>
        [Parameters(DefaultParam = "", Max = "40")]
        public TriPos.Shared.Common.BarcodeSymbology.SymbologyCode Code { get; set; }
    }
}
