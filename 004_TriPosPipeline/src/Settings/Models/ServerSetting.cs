/*
 * Holds server listening ports and an HTTPS flag, all as strings.
 */
namespace TriPos.Pipeline.Settings.Models
{
    public class ServerSetting
    {
        public string ListeningPort { get; set; }

        public string UseHttps { get; set; }

        public string ClientPinPadListeningPort { get; set; }
    }
}
