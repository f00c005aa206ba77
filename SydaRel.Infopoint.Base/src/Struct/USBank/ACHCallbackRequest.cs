/*
 * Carries a callback's target URL, message and event type as plain strings.
 */
namespace SydaRel.Infopoint.Base.Struct.USBank
{
	public class ACHCallbackRequest
	{
		public ACHCallbackRequest()
		{
		}

		public string TargetUrl { get; set; }

		public string Message { get; set; }

		public string EventType { get; set; }
    }
}
