/*
 * Lists the Ingenico resource kinds, operating system types and terminal models.
 */
namespace TriPos.PinPads.Ingenico
{
    public enum ResourceType
    {
        Rba,
        P2P,
        Forms,
        Prompts,
        Secbin,
        Xml
    }

    public enum IngenicoOsType
    {
        RBA,
        UPP
    }

    public enum RbaType
    {
        iSC250,
        iSC350,
        iSC480,
        iPP320,
        iPP350,
        iCM122,
        iSMP4,
        iUC285,
        L3000,
        LK2500,
        L5000,
        L7000,
        M5000,
        L8000,
        L3600,
        S4000,
        S3000,
        Unknown
    }

    /// <summary>
    /// These are the nine RbaType members before Unknown, in the same order, but numbered from 0.
    /// L3000 is 0 here and 8 in RbaType, so converting between the two enums needs the member
    /// names, not a cast.
    /// </summary>
    public enum TetraDevices
    {
        L3000,
        LK2500,
        L5000,
        L7000,
        M5000,
        L8000,
        L3600,
        S4000,
        S3000
    }
}
