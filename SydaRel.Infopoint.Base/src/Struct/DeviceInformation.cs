/*
 * Carries a device's API keys, public keys with their type, and a token, where ApiKey and PubKey
 * each have a Live counterpart.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    public class DeviceInformation
    {
        public string ApiKey { get; set; }
        public string ApiKeyLive { get; set; }
        public string PubKey { get; set; }
        public string PubKeyLive { get; set; }
        public string PublicKey { get; set; }
        public string PublicKeyType { get; set; }
        public string Token { get; set; }

    }
}
