/*
 * Declares a marker attribute that carries no data or behavior of its own.
 */
using System;

namespace TriPos.Shared.Common
{
    public class DistributedOnlyAttribute : Attribute
    {
        public DistributedOnlyAttribute()
            :base()
        {
            
        }
    }
}
