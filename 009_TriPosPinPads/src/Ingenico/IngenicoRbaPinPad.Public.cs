namespace TriPos.PinPads.Ingenico
{
    using TriPos.PinPads.Common;

    /// <summary>
    /// The ingenico rba prompt.
    /// </summary>
    public class IngenicoRbaInputPrompt : Prompt
    {
        /// <summary>
        /// The Display Character.
        /// </summary>
        public int DisplayChar { get; set; }

        /// <summary>
        /// The Prompt Index.
        /// </summary>
        public int PromptIdx { get; set; }
    }

    /// <summary>
    /// The ingenico rba input format.
    /// </summary>
    public class IngenicoRbaInputFormat
    {
        /// <summary>
        /// The format index.
        /// </summary>
        public int FormatIdx { get; set; }

        /// <summary>
        /// The maximum entries.
        /// </summary>
        public int? MaxEntries { get; set; }
    }

    /// <summary>
    /// The RBA Type Helper.
    /// </summary>
    public class RbaTypeHelper
    {
        /// <summary>
        /// The Get RBA Type.
        /// </summary>
        /// <param name="model">The Model.</param>
        /// <returns>The RbaType.</returns>
        /// <exception cref="System.NotImplementedException"/>
        public RbaType GetRbaType(string model)
        {
            // The first enum value whose name appears anywhere in the model, ignoring case, wins,
            // so declaration order decides when one name contains another.
            foreach (object rbaType in System.Enum.GetValues(typeof(RbaType)))
            {
                // A null model throws NullReferenceException here.
                if (model.ToUpper().Contains(rbaType.ToString().ToUpper()))
                {
                    return (RbaType)rbaType;
                }
            }

            // Thrown for any model that matches no RbaType name, including an empty string.
            throw new System.NotImplementedException("Ingenico " + model + " is not supported");
        }
    }
}
