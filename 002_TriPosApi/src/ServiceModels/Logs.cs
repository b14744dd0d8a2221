/*
 * A string list whose items serialize as "log" elements; the second constructor copies an existing
 * list's entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Represents a list of logs
    /// </summary>
    [CollectionDataContract(ItemName = "log")]
    public class Logs : List<string>
    {
        public Logs()
        {
        }

        public Logs(IList<string> list)
            : base(list)
        {

        }
    }
}
