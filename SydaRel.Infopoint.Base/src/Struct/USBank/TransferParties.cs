/*
 * Declares RequestorDetails and RecipientDetails as classes without members.
 */
namespace SydaRel.Infopoint.Base.Struct.USBank
{
    public class RequestorDetails
    {
    }

    public class RecipientDetails
    {
    }
}
