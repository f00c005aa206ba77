/*
 * Carries the settings for one SMS send: sender, message, recipient numbers, schedule, flash and
 * Unicode flags, and request credentials. Every member is a plain property, so unset strings stay
 * null and flags false.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    public class SMSConnectRequest
    {
        public SMSConnectRequest()
        {
        }

        public string SenderId { get; set; }

        public bool Is_Unicode { get; set; }

        public bool Is_Flash { get; set; }

        public string SchedTime { get; set; }

        public string GroupId { get; set; }

        public string Message { get; set; }

        public string MobileNumbers { get; set; }

        public string ServiceId { get; set; }

        public string CoRelator { get; set; }

        public string LinkId { get; set; }

        public string ApiKey { get; set; }

        public string ClientId { get; set; }
    }
}
