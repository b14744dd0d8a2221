using AutoMapper;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Request-level configuration values that override those found in the config file, when present.
    /// </summary>
    [DataContract(Name = "requestConfiguration")]
    public class RequestConfiguration : IRequestConfiguration
    {
        /// <summary>
        /// An optional value indicating if partial approvals are allowed.
        /// </summary>
        [DataMember(Name = "allowPartialApprovals")]
        [Description("If set to false, partial approvals are not allowed")]
        [Parameters(DefaultParam = "true", Max = "5")]
        public bool? AllowPartialApprovals { get; set; }

        /// <summary>
        /// An optional value for checking duplicate transactions.
        /// </summary>
        [DataMember(Name = "checkForDuplicateTransactions")]
        [Description("If set to true, enables duplicate checking logic for the transaction at the host.")]
        [Parameters(DefaultParam = "false", Max = "5")]
        public bool? CheckForDuplicateTransactions { get; set; }

        /// <summary>
        /// An optional market code.
        /// </summary>
        [DataMember(Name = "marketCode")]
        [Description("The market code of the transaction. ")]
        [Parameters(DefaultParam = "Retail", Max = "32")]
        [ApiAllowableValues("MarketCode", typeof(MarketCode))]
        public MarketCode MarketCode { get; set; }

        /// <summary>
        /// This method will set the request config level values to those associated with a lane if none are provided.
        /// </summary>
        /// <param name="laneConfig">The lane configuration.</param>
        /// <exception cref="ArgumentException">MarketCode must be a non default value</exception>
        public virtual void OverwriteRequestConfigWithLaneConfigIfNull(LaneConfiguration laneConfig)
        {
            // MarketCode is not nullable, so Default is the value that means "not supplied". The
            // lane's market code is parsed in its place.
            if (this.MarketCode == MarketCode.Default)
            {
                this.MarketCode = laneConfig.Transaction.MarketCode.ParseToEnum<MarketCode>();

                // If the lane config also resolves to Default, there is no usable market code, so
                // the request fails instead of proceeding with Default.
                if (this.MarketCode == MarketCode.Default)
                {
                    throw new ArgumentException("Market code must be a non default value", nameof(this.MarketCode));
                }
            }

            // Only a null value is replaced. An explicit false in the request still overrides a
            // true in the lane config, and likewise for AllowPartialApprovals below.
            if (!this.CheckForDuplicateTransactions.HasValue)
            {
                this.CheckForDuplicateTransactions = laneConfig.Transaction.CheckForDuplicateTransactions;
            }

            if (!this.AllowPartialApprovals.HasValue)
            {
                this.AllowPartialApprovals = laneConfig.Transaction.AllowPartialApprovals;
            }
        }

        /// <summary>
        /// This method will set the transaction data with the values found in this request.
        /// </summary>
        /// <param name="transactionData">The transaction data.</param>
        public virtual void MapToPipelineDataStructure(ITransactionData transactionData)
        {
            // This copies the current values into the transaction data. To carry the lane
            // defaults, call OverwriteRequestConfigWithLaneConfigIfNull before this method.
            transactionData.PopulateWith(this);
        }
    }
}
