/*
 * Walks a list of path readers in order and returns the path from the first one that succeeds,
 * throwing when none does. The default list tries the assembly's directory, then a fixed
 * solution-relative build folder, then appSettings, then the two registry locations. Earlier
 * sources therefore win over later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Configuration.Exceptions;

namespace TriPos.Configuration.ConfigPath
{

    public class TriPosConfigPathProvider
    {
        #region Member variables

        private readonly IEnumerable<ITriposConfigPathReader> triPosConfigPathReaders;

        #endregion

        #region Static methods

        public static TriPosConfigPathProvider CreateWithDefaults()
        {
            return new TriPosConfigPathProvider(GetDefaultTriPosConfigPathReaders());
        }

        #endregion

        #region Constructors

        public TriPosConfigPathProvider(IEnumerable<ITriposConfigPathReader> triPosConfigPathReaders)
        {
            if (triPosConfigPathReaders == null) throw new ArgumentNullException("triPosConfigPathReaders");

            this.triPosConfigPathReaders = triPosConfigPathReaders;
        }

        #endregion

        #region Private methods

        private static IEnumerable<ITriposConfigPathReader> GetDefaultTriPosConfigPathReaders()
        {
            // ToArray gives a fixed snapshot; reordering this list changes which source wins when
            // several hold a valid file.
            return new List<ITriposConfigPathReader>
                {
                    new TriPosConfigPathRelativeLocationReader(), 
                    new TriPosConfigPathSolutionRelativeLocationReader(), 
                    new TriPosConfigPathApplicationConfigReader(), 
                    new TriPosConfigPathX86RegistryReader(), 
                    new TriPosConfigPathX64RegistryReader()
                }.ToArray();
        }

        #endregion

        #region Public methods

        public string GetPathToValidTriPosConfig()
        {
            // Readers after the first success are never called; an empty sequence falls straight
            // through to the throw.
            foreach (ITriposConfigPathReader reader in triPosConfigPathReaders)
            {
                string result = null;
                
                if (reader.TryGetTriPosConfigPath(out result)) return result;
            }

            // The message is built from default key names even when the readers were configured
            // with other names.
            throw new UnableToFindTriPosConfigurationException(TriPosConfigurationKeyNames.CreateWithDefaults());
        }

        #endregion
    }
}
