/*
 * Static helpers that read the pad's serial number block directly over a transport, connecting
 * first if needed and blocking on the reply. GetModelAsync returns only the model and runs
 * synchronously.
 */
namespace TriPos.PinPads.PaymentDevices.Verifone
{
    using System.Text;
    using Exceptions;
    using Shared.Logging;
    using Transport;
    using VeriFone.Requests.CXPI;
    using VeriFone.Responses.CXPI;

    public class CXpiDeviceInfo
    {
        public static string GetModelAsync(IPinPadTransport transport)
        {
            var response = GetSerialNumberBlockResponse(transport);
            return response.Model;
        }

        public static SerialNumberBlockResponse GetSerialNumberBlockResponse(IPinPadTransport transport)
        {
            try
            {
                // Connects only when the transport reports it is disconnected, and leaves the
                // connection open afterwards.
                if (!transport.IsConnected)
                {
                    transport.Connect();
                }

                SerialNumberBlockRequest requestClass = new SerialNumberBlockRequest();
                byte[] response =
                    transport.WriteReadPacketAsync(Encoding.ASCII.GetBytes(requestClass.CreateRequestString()), 10000).GetAwaiter().GetResult();

                SerialNumberBlockResponse responseClass = new SerialNumberBlockResponse(response);
                return responseClass;
            }
            catch (System.Exception ex)
            {
                Log.Error("VerifoneXPI connection event", ex);
                throw new PinPadException(PinPadErrorCode.Error,
                    "Unable to get device info");
            }
        }
    }
}
