/*
 * Registers AutoMapper maps from transaction requests and their configuration types onto the
 * ITransactionData interface. Because several sources share one destination type, a request and
 * its configuration can be mapped into the same instance in turn. Each map fills its own members,
 * and UseDestinationValue leaves the rest as they are. Lodging and healthcare details come from
 * resolver classes rather than from members with matching names.
 */
using System;
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Models;
using TriPos.Shared.Common;

namespace TriPos.Api.Maps
{
    public class TransactionDataMap : MapConfigurationBase
	{
        public TransactionDataMap(IConfiguration configuration) : base(configuration) { }
    
        public override void RegisterDestinationMaps()
        {
			CreateMap<AuthorizationCompletionRequest, ITransactionData>()
				.ForMember(dest => dest.Lodging, opt => opt.MapFrom<OptionsLodgingResolver>())
				.ForAllOtherMembers(opt => opt.UseDestinationValue());

			CreateMap<AuthorizationRequest, ITransactionData>()
				.ForMember(dest => dest.Lodging, opt => opt.MapFrom<OptionsLodgingResolver>())
				.ForAllOtherMembers(opt => opt.UseDestinationValue());

			// Sale requests supply their request id as a Guid through RequestIdAsGuid. A null
			// Action becomes an empty string, so this map never writes null into Action.
			CreateMap<SaleRequest, ITransactionData>()
				.ForMember(dest => dest.RequestId, opt => opt.MapFrom(src => src.RequestIdAsGuid))
				.ForMember(dest => dest.Healthcare, opt => opt.MapFrom<OptionsHealthcareResolver>())
				.ForMember(dest => dest.Lodging, opt => opt.MapFrom<OptionsLodgingResolver>())
				.ForMember(dest => dest.Action, opt => opt.MapFrom(src => src.Action == null ? string.Empty : src.Action))
				.ForAllOtherMembers(opt => opt.UseDestinationValue());

			CreateMap<ReturnRequest, ITransactionData>()
				.ForMember(dest => dest.Lodging, opt => opt.MapFrom<OptionsLodgingResolver>())
				.ForAllOtherMembers(opt => opt.UseDestinationValue());

			CreateMap<ForceCreditRequest, ITransactionData>()
				.ForMember(dest => dest.Lodging, opt => opt.MapFrom<OptionsLodgingResolver>())
				.ForAllOtherMembers(opt => opt.UseDestinationValue());

			// Unset nullable flags become false. MarketCode is copied only when it differs from
			// MarketCode.Default, so a Default value leaves whatever the destination already
			// holds.
			CreateMap<RequestConfiguration, ITransactionData>()
				.ForMember(dest => dest.CheckForDuplicateTransactions, opt => opt.MapFrom(src => src.CheckForDuplicateTransactions ?? false))
				.ForMember(dest => dest.AllowPartialApprovals, opt => opt.MapFrom(src => src.AllowPartialApprovals ?? false))
				.ForMember(dest => dest.MarketCode, opt => opt.Condition(src => src.MarketCode != MarketCode.Default))
				.ForAllOtherMembers(opt => opt.UseDestinationValue());

			// CashbackOptions is ignored, so this map never writes it.
			CreateMap<SaleRequestConfiguration, ITransactionData>()
				.ForMember(dest => dest.CashbackOptions, opt => opt.Ignore())
				.ForAllOtherMembers(opt => opt.UseDestinationValue());

			CreateMap<RefundRequest, ITransactionData>()
				.ForMember(dest => dest.Lodging, opt => opt.MapFrom<OptionsLodgingResolver>())
				.ForMember(dest => dest.ConvenienceFeeAmount, opt => opt.MapFrom(src => src.ConvenienceFeeAmount))
				.ForAllOtherMembers(opt => opt.UseDestinationValue());
		}
    }
}
