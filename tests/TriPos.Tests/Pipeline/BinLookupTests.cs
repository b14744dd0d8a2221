using System;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using Xunit;

namespace TriPos.Tests.Pipeline
{
    using BinTable = TriPos.Pipeline.Processes.Transactions.BinLookup.BinTable;

    /// <summary>BIN lookup on the built-in table (TriPos.Pipeline.Resources.UsBinFile.gz).</summary>
    public class BinLookupTests
    {
        [Theory]
        [InlineData("4111111111111111", BinFlag.CreditCard, "VISA")]                              // 2-digit range
        [InlineData("4005550000000019", BinFlag.DebitCard | BinFlag.CheckCard, "VISA")]           // 6-digit range
        [InlineData("371449635398431", BinFlag.CreditCard, "AMEX")]                               // range tied to PAN length 15
        [InlineData("6035710000000000001", BinFlag.GiftCard, "GIFT")]                             // 8-digit gift range, uncompressed
        public void A_clear_account_number_finds_the_longest_matching_range(string pan, BinFlag flags, string network)
        {
            var entry = BinTable.Instance("UsBinFile.gz").LookupClearAccountNumber(pan);

            Assert.NotNull(entry);
            Assert.Equal(flags, entry.BinFlags);
            Assert.Contains(network, entry.Networks);
        }

        [Theory]
        [InlineData("3714496353984310")]   // AMEX prefix with a PAN length the range is not tied to
        [InlineData("9999999999999999")]   // no range
        public void An_account_number_outside_every_range_finds_nothing(string pan)
        {
            Assert.Null(BinTable.Instance("UsBinFile.gz").LookupClearAccountNumber(pan));
        }

        /// <summary>A contactless chip read in the clear, not only the encrypted one, gives the account number the lookup takes its BIN from.</summary>
        [Fact]
        public void A_clear_contactless_chip_read_is_parsed_and_looked_up()
        {
            var card = new ContactlessIccCardData { Tags = new TlvCollection { { EmvTag.Track2EquivalentData, "4111111111111111D2512101000000000F".HexToByteArray() } } };
            var transaction = new TransactionData("UsBinFile.gz", Guid.NewGuid().ToString());

            transaction.ProcessCardData(card);

            Assert.Equal(TransactionDataEntryModeDto.ContactlessIcc, transaction.EntryMode);
            Assert.Equal("411111", transaction.BinValue);
        }
    }
}
