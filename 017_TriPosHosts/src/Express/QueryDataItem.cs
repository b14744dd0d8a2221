namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents a data item that can be found in a query/report response
    /// </summary>
    public abstract class QueryDataItem
    {
    }
}
