/*
 * Merges a request config and a master config into one result config.
 */
namespace TriPos.Api.Common
{
    public interface IConfigBuilder<in TRequestConfig, in TMasterConfig, out TResultConfig>
    {
        TResultConfig MergeConfig(TRequestConfig transactionConfig, TMasterConfig request);
    }
}
