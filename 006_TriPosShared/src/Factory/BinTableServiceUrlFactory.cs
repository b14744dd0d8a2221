/*
 * Maps a TestModeDto to the full bin table download address by picking an environment base URL
 * from a fixed table and appending one shared relative route.
 */
using System;
using System.Collections.Generic;
using TriPos.Shared.Host;
using TriPos.Shared.Models;

namespace TriPos.Shared.Factory
{
    public class BinTableServiceUrlFactory
    {
        /// <summary>
        /// The route has no leading slash, so Uri(base, route) appends it after the base's trailing
        /// slash; a PROD lookup yields the PROD base followed by
        /// "service/bintable/getbintablefile".
        /// </summary>
        public const string BinTableServiceRoute = "service/bintable/getbintablefile";
        public const string BinTableServiceUrlActual = "https://tripos.binservice.example/";
        public const string BinTableServiceUrlCert = "https://triposcert.binservice.example/";
        public const string BinTableServiceUrlQA = "https://triposqa.binservice.example/";
        public const string BinTableServiceUrlLab = "https://triposlab.binservice.example/";

        /// <summary>
        /// UKNOWN falls back to the CERT host, while APPCONFIG, DEVEMV and LOCAL share the lab
        /// host. A mode with no entry here makes GetUrl throw KeyNotFoundException.
        /// </summary>
        readonly Dictionary<TestModeDto, String> ServiceUrls =
            new Dictionary<TestModeDto, String>
            {
                {TestModeDto.PROD, BinTableServiceUrlActual},
                {TestModeDto.CERT, BinTableServiceUrlCert},
                {TestModeDto.QA, BinTableServiceUrlQA},
                {TestModeDto.DEV, BinTableServiceUrlLab},
                { TestModeDto.UKNOWN, BinTableServiceUrlCert },
                { TestModeDto.APPCONFIG, BinTableServiceUrlLab },
                { TestModeDto.DEVEMV, BinTableServiceUrlLab },
                { TestModeDto.LOCAL, BinTableServiceUrlLab }
                        };

        public Uri GetUrl(TestModeDto testModeDto)
        {
            return CreateUri(ServiceUrls[testModeDto],BinTableServiceRoute);
        }

        private static Uri CreateUri(string baseUri, string route)
        {
            return new Uri(new Uri(baseUri), route);
        }
    }
}
