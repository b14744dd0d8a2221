/*
 * A named list of log lines. The second constructor copies the given list's items into the new
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ServiceStack;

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
