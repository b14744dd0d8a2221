using System;
using System.Text;
using TriPos.PinPads.VeriFone;
using TriPos.Shared.Common;
using TriPos.Shared.Utilities;
using Xunit;

namespace TriPos.Tests.PinPads
{
    /// <summary>The drivers' parsing of the card data a real pad sends back.</summary>
    public class CardDataParsingTests
    {
        [Theory]
        [InlineData("123", SecurityCodeNotPresentReason.Provided)]
        [InlineData(" ", SecurityCodeNotPresentReason.Illegible)]
        public void VeriFone_keyed_vsd_read_reports_a_read_security_code_as_provided(string securityCode, SecurityCodeNotPresentReason reason)
        {
            var vsd = VeriFoneFormAgentCardParser.CardDataEncryptionTag
                + Convert.ToBase64String(TlvUtility.GetTlvBytes(EmvTag.PlatformVsdResponse_SecurityCode, Encoding.ASCII.GetBytes(securityCode)));

            var keyed = Assert.IsType<KeyedCardData>(new VeriFoneFormAgentCardParser().ParseVsdCardData(vsd, new KeyedCardData(), Guid.NewGuid()));

            Assert.Equal(securityCode, keyed.SecurityCode);
            Assert.Equal(reason, keyed.SecurityCodeNotPresentReason);
        }
    }
}
