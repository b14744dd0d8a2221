/*
 * Defines how a device is configured from a configuration event and how it reads its XPI country
 * mode. The resulting IConfigData is kept in Data.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IConfiguration
    {
        IConfigData Data { get; set; }
        Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs);
        Task<CountryCode> GetXpiCountryMode(Guid requestGuid);
        void SetConfigData(Guid requestGuid);
        bool IsUnattended { get; set; }
    }
}
