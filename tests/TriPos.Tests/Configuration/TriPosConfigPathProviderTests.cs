/*
 * Checks that the config path provider's default readers find a triPOS.config beside the assembly.
 * A provider given only the two registry readers must fail with an error that names the places it
 * searched.
 */
using System;
using System.IO;
using TriPos.Configuration.ConfigPath;
using TriPos.Configuration.Exceptions;
using Xunit;

namespace TriPos.Tests.Configuration
{
    public class TriPosConfigPathProviderTests
    {
        [Fact]
        public void Config_beside_the_assembly_is_found()
        {
            // CodeBase, not Location: the test runner may shadow-copy the assembly elsewhere.
            var expected = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TriPosConfigPathProvider).Assembly.CodeBase).LocalPath), "triPOS.config");
            // If no config ships with the build, a minimal one is written and later removed, so
            // the folder ends up as it was found.
            var shipped = File.Exists(expected);
            if (!shipped) File.WriteAllText(expected, "<tripos />");
            try
            {
                Assert.Equal(expected, TriPosConfigPathProvider.CreateWithDefaults().GetPathToValidTriPosConfig());
            }
            finally
            {
                if (!shipped) File.Delete(expected);
            }
        }

        [Fact]
        public void No_reader_finding_a_config_is_an_error_naming_the_places_searched()
        {
            // Only the registry readers are given, so the file beside the assembly is not
            // consulted. The test expects neither reader to yield a path.
            var provider = new TriPosConfigPathProvider(new ITriposConfigPathReader[] { new TriPosConfigPathX86RegistryReader(), new TriPosConfigPathX64RegistryReader() });

            var error = Assert.Throws<UnableToFindTriPosConfigurationException>(() => provider.GetPathToValidTriPosConfig());

            Assert.StartsWith("Unable to find a valid triPOS.config path.", error.Message);
            // The message lists the searched sources, including the quoted "triPosConfig" entry.
            Assert.Contains("\"triPosConfig\"", error.Message);
        }
    }
}
