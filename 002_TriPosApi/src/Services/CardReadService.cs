/*
 * Serves three card-read GETs (any card, financial only, non-financial only) through one shared
 * card read pipeline. Each handler builds its response shell, checks the request is non-null and
 * that any IsCscSupported text parses as a boolean, converts the request into a CardRequestDto,
 * awaits the pipeline and then rejects results lacking the card data that endpoint needs. The
 * financial handler maps through the injected mapper, while the other two use ConvertTo, and the
 * non-financial one also flags the DTO as a non-financial read. The general and financial
 * responses also get a name-to-bool map of BIN flags parsed from the pipeline's comma-separated
 * attribute string.
 */
using ServiceStack;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    /// <summary>
    /// This service serves the card read requests.
    /// </summary>
    [HeaderValidation]
    public class CardReadService : TriPosService
    {
        private readonly IProcessRequest<CardRequestDto, CardResponseDto> cardReadProcess;
        private readonly MasterConfig masterConfig;
        private readonly ITriPOSMapper triPosMapper;
        private readonly ILaneContextProvider laneContextProvider;

        /// <summary>Initializes a new instance of the <see cref="CardReadService" /> class.</summary>
        /// <param name="cardReadProcess">The card read process.</param>
        /// <param name="triPosMapper">Facade over A3 Mapper</param>
        public CardReadService(IProcessRequest<CardRequestDto, CardResponseDto> cardReadProcess, MasterConfig masterConfig, ITriPOSMapper triPosMapper, ILaneContextProvider laneContextProvider)
        {
            // Only the pipeline is null-checked; the config, mapper and lane context provider are
            // stored as given.
            cardReadProcess.ThrowIfArgIsNull(nameof(cardReadProcess));

            this.cardReadProcess = cardReadProcess;
            this.masterConfig = masterConfig;
            this.triPosMapper = triPosMapper;
            this.laneContextProvider = laneContextProvider;
        }

        /// <summary>Handles the HTTP GET request to perform a card reade</summary>
        /// <param name="request">The card read request.</param>      
        public async Task<object> Get(CardRequest request)
        {
            var response = new CardResponse(masterConfig, Request, laneContextProvider, request);
            using (var loggingContext = new LoggingContext(request, response))
            {
                request.ThrowIfArgIsNull(nameof(request));

                // See the helper below: empty passes, non-boolean text throws before the pipeline
                // runs.
                CheckIsCscSupportedGarbageValue(request.IsCscSupported);

                var cardRequestDto = request.ConvertTo<CardRequestDto>();

                var cardResponseDto = await this.cardReadProcess.ProcessRequestAsync(cardRequestDto);
                
                //At least one card data should be present
                if (cardResponseDto.FinancialCard == null && cardResponseDto.NonFinancialCard == null)
                {
                    // Thrown only when both card parts are null; either one alone is enough for
                    // this endpoint.
                    throw new CardReadException("The data found on the card could not be parsed");
                }

                // The whole DTO is copied here, whereas the typed endpoints copy only their own
                // card part.
                response.PopulateUsing(cardResponseDto);
                // Assigned after PopulateUsing, so this value takes precedence over anything the
                // populate step put in BinAttributes.
                response.BinAttributes = GetBinAttributesResponse(cardResponseDto);
            }

            return response;
        }

        /// <summary>Handles the HTTP GET request to perform a financial card read</summary>
        /// <param name="request">The financial card read request.</param>
        public async Task<object> Get(FinancialCardRequest request)
        {
            var response = new FinancialCardResponse(masterConfig, Request, laneContextProvider, request);
            using (var loggingContext = new LoggingContext(request, response))
            {
                request.ThrowIfArgIsNull(nameof(request));

                CheckIsCscSupportedGarbageValue(request.IsCscSupported);

                // Unlike the other two handlers, this one maps with the injected mapper instead of
                // ConvertTo.
                var cardRequestDto = this.triPosMapper.Map<FinancialCardRequest, CardRequestDto>(request);

                var cardResponseDto = await this.cardReadProcess.ProcessRequestAsync(cardRequestDto);

                //1. Check card read is sucess 
                //2. Check the card type as Financial                       
                if (cardResponseDto.FinancialCard == null || cardResponseDto.CardType != CardTypeDto.Financial)
                {
                    // A financial card part whose CardType is not Financial is also rejected, so
                    // both checks must pass.
                    throw new CardReadException("The data found on the card could not be parsed as Financial Data");
                }

                response.PopulateUsing(cardResponseDto.FinancialCard);
                response.BinAttributes = GetBinAttributesResponse(cardResponseDto);
            }

            return response;
        }

        /// <summary>Handles the HTTP GET request to perform a non financial card read</summary>
        /// <param name="request">The non financial card read request</param>
        public async Task<object> Get(NonFinancialCardRequest request)
        {
            var response = new NonFinancialCardResponse(masterConfig, Request, laneContextProvider, request);
            using (var loggingContext = new LoggingContext(request, response))
            {
                request.ThrowIfArgIsNull(nameof(request));

                CheckIsCscSupportedGarbageValue(request.IsCscSupported);

                var cardRequestDto = request.ConvertTo<CardRequestDto>();
                // Set after conversion, so it is true whatever the conversion produced.
                cardRequestDto.IsNonFinancialCardRead = true;

                var cardResponseDto = await this.cardReadProcess.ProcessRequestAsync(cardRequestDto);

                //1. Check card read is sucess 
                //2. Check the card type as NonFinancial                       
                if (cardResponseDto.NonFinancialCard == null || cardResponseDto.CardType != CardTypeDto.NonFinancial)
                {
                    throw new CardReadException("The data found on the card could not be parsed as NonFinancial Data");
                }

                // No BIN attributes are attached on this endpoint.
                response.PopulateUsing(cardResponseDto.NonFinancialCard);
            }

            return response;
        }
        
        /// <summary>
        /// Null or empty passes. Any other text must be accepted by bool.TryParse, which ignores
        /// case and surrounding whitespace, so " TRUE " passes and "1" throws
        /// RequestValidationException.
        /// </summary>
        private void CheckIsCscSupportedGarbageValue(string isCscSupported)
        {
            if (!string.IsNullOrEmpty(isCscSupported))
            {
                if (!bool.TryParse(isCscSupported, out _))
                {
                    throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                }
            }
        }

        /// <summary>
        /// Turns the comma-separated attribute names into a map from each BinFlag member except
        /// None to whether it is set. A null or empty string, or names that combine to None, give
        /// an empty map rather than a map of all false. Enum.Parse is told to ignore case and
        /// throws on a name that is not a member.
        /// </summary>
        private Dictionary<string, bool> GetBinAttributesResponse(CardResponseDto cardResponseDto)
        {
            var stuff = new Dictionary<string, bool>();
            var flags = BinFlag.None;
            if (!string.IsNullOrEmpty(cardResponseDto.BinAttributes))
            {
                // Each name is parsed and OR-ed into one value, so "a,b" for two member names
                // yields both bits, starting from None.
                flags = cardResponseDto.BinAttributes.Split(',')
                    .Select(obj => (BinFlag)System.Enum.Parse(typeof(BinFlag), obj, true))
                    .Aggregate(BinFlag.None, (first, next) => first | next);
            }

            if (flags != BinFlag.None)
            {
                //list other flag values out
                var list = System.Enum.GetValues(typeof(BinFlag)).Cast<BinFlag>().Except(new[] { BinFlag.None }).ToList();
                // A flag counts as set when its name appears in the text of the combined value's
                // ToString.
                foreach (BinFlag flag in list)
                {
                    //whether the flag is set
                    stuff.Add(flag.ToString(), flags.ToString().Contains(flag.ToString()));
                }
            }
            // The map is returned even when empty, and callers assign it directly to the response.
            return stuff;
        }
    }
}
