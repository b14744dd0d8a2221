using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Identifies an EMV Contactless (RF) kernel. NOTE: Security considerations - adapters must not truncate
    /// to less than 4 bits as this is a direct representation of a mask value in KC3 (IA0000008) AS3 (00) Tag 4F table
    /// 'Length' field which is 4 bits wide ONLY. '0' values indicate no specific selection.
    /// </summary>
    public enum EmvContactlessKernel
    {
        ///<summary>
        /// American Express Contactless Kernel
        /// IA0000002501 : IA0000002502 : IA0000002503 : IA0000002504
        /// </summary>
        [Description("Amex")]
        AmericanExpress = 0,

        ///<summary>
        /// Discover Zip Contactless Kernel IA000000301010
        /// </summary>
        Discover = 1,

        ///<summary>
        /// Google Wallet Contactless Kernel IA0000005241010 / IA000000052301
        /// Google Wallet (up to V2.3.1)
        /// </summary>
        GoogleWallet = 2,

        ///<summary>
        /// Interac Contactless Kernel IA0000002771010
        /// </summary>
        Interac = 3,

        ///<summary>
        /// JCB Contactless Kernel A0000006510010
        ///ISIS Kernel for Downstream compatability
        /// </summary>
        Jcb = 4,

        ///<summary>
        /// MasterCard Contactless Kernel IA0000000041010
        /// </summary>
        [Description("Mastercard")]
        MasterCard = 5,

        ///<summary>
        /// Visa Contactless Kernel IA0000000031010
        /// </summary>
        Visa = 6,

        ///<summary>
        /// Visa Debit Only Contactless Kernel IA00000000980848
        ///For Downstream compatability
        /// </summary>
        [Description("Visa")]
        VisaDebit = 7,

        ///<summary>
        /// Amex Public Transit Kernel IA0000000250000
        /// </summary>
        Amex = 8,

        ///<summary>
        /// UnionPay Quick Pass Kernel IA0000003330101
        /// </summary>
        [Description("UnionPay")]
        Cup = 9,

        ///<summary>
        /// USMaestro Kernel IA0000000501010
        /// For Downstream compatability
        /// </summary>
        [Description("USMaestro")]
        USMaestro = 10,

        ///<summary>
        /// Maestro Kernel IA0000000581010
        /// </summary>
        Maestro = 11,

        DiscoverWithDPas,
        MExpress,
        MasterCardWithMC,
        Paypass3,
        Paywave,
        TxpzAmex,
        TxpzDiscover,
        TxpzFpt,
        TxpzInterac,
        TxpzJcb,
        TxpzMcd,
        TxpzUnknown1,
        TxpzUnknown2,
        TxpzUpi,
        TxpzVis,
        Unionpay,
        VisaVsdc,
        Zip,
    }
}
