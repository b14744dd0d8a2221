/*
 * A list of strings, built either empty or as a copy of a given list.
 */
using System.Collections.Generic;

namespace TriPos.Shared.Models
{
    public class Logs : List<string>
    {
        public Logs() : base()
        {
        }

        public Logs(IList<string> list) : base(list)
        {
        }
    }
}
