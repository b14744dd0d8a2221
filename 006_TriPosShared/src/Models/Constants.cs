using System;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Internal, so it can only be used inside this assembly.
    /// </summary>
    internal static class Constants
    {
        // This is the example of Primer Numbers that is used in .NET Framework to generate HashCode and it is 397
        // Link : http://referencesource.microsoft.com/#System.Core/System/Dynamic/Utils/CacheDict.cs
        public const int HashPrimeMultiplier = 397;
    }
}
