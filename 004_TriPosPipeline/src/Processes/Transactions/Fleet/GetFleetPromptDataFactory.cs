/*
 * Chooses the fleet prompt strategy from the card logo string.
 */
using System;
using TriPos.Pipeline.Pipelines.Dto;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public class GetFleetPromptDataFactory
    {
        public IGetFleetPromptData Create(ITransactionFlowDto transactionData)
        {
            // The logo must match one of these exact, case-sensitive strings; any other value,
            // including null, throws NotSupportedException.
            switch (transactionData.CardData.CardLogo)
            {
                case "Visa":
                    return new GetVisaFleetPromptData();
                case "Mastercard":
                    return new GetMastercardFleetPromptData();
                case "Wright Express":
                    return new GetWexFleetPromptData();
                case "Voyager":
                    return new GetVoyagerFleetPromptData();
                default:
                     throw new NotSupportedException();
            }
        }
    }
}
