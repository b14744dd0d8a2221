namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// A request's billing and shipping address; TriPosService.ParseToAddressSection copies it into
    /// an AddressDto by its property names.
    /// </summary>
    public interface IAddress
    {
    }
}
