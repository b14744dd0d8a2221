/*
 * Defines an attribute carrying one settable Browsable flag, initialised from its constructor
 * argument.
 */
using System;

namespace TriPos.Hosts.Express
{
    public class ExpressBrowsableAttribute : Attribute
    {
        public ExpressBrowsableAttribute(bool browsable)
        {
            Browsable = browsable;
        }

        public bool Browsable { get; set; }
    }
}
