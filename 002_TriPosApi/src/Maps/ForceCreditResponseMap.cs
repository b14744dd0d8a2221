/*
 * Builds a CreditCardForceResponse from two sources. The transaction process result supplies the
 * logs and the signature, and the lane configuration supplies the merchant and terminal
 * identifiers. Every member not named here uses UseDestinationValue, so AutoMapper reuses what the
 * destination already holds instead of creating a new value.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Extensions;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class ForceCreditResponseMap : MapConfigurationBase
    {
        public ForceCreditResponseMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<TransactionProcessResponse, CreditCardForceResponse>()
                .ForMember(dest => dest.Processor, opt =>
                {

                })
                .ForMember(dest => dest.Logs, opt =>
                {
                    // Logs are read from the nested Processor object of the result, not from a
                    // top-level member.
                    opt.MapFrom(src => src.Processor.Logs);
                })
                .ForMember(dest => dest.Signature, opt =>
                {
                    // The signature is assembled by BuildSignature instead of a separate map,
                    // because its status comes from the response itself while its format and data
                    // come from SignatureData.
                    opt.MapFrom(src => BuildSignature(src));
                })
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            // A second map targets the same destination type, so one response can take values from
            // both the transaction result and the lane configuration.
            this.CreateMap<LaneConfiguration, CreditCardForceResponse>()
                .ForMember(dest => dest.MerchantId, opt =>
                {
                    // The host's AcceptorId is what the response exposes as MerchantId.
                    opt.MapFrom(src => src.Host.AcceptorId);
                })
                .ForMember(dest => dest.TerminalId, opt =>
                {
                    opt.MapFrom(src => src.Host.TerminalId);
                })
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }

        /// <summary>
        /// Returns a Signature even when no signature data exists. If SignatureData is null, format
        /// and data stay null, but the status code is still parsed from SignatureStatusCodeDto.
        /// </summary>
        private static Signature BuildSignature(TransactionProcessResponse response)
        {
            return new Signature
            {
                SignatureStatusCode = response.SignatureStatusCodeDto.ParseToEnum<SignatureStatusCode>(),
                SignatureFormat = response.SignatureData == null ? null : response.SignatureData.Format.ToString(),
                SignatureData = response.SignatureData == null ? null : response.SignatureData.Data,
            };
        }
    }
}
