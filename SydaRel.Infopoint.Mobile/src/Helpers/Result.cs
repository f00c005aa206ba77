/*
 * Outcome codes for port operations. Success is the first member, so default(Result) is Success.
 */
namespace SydaRel.Infopoint.Mobile.Helpers
{
    public enum Result
    {
        Success,
        UnknownError,
        GetPortError,
        BeginCheckedBlockError,
        EndCheckedBlockError,
        GetParsedStatusError,
        WritePortError
    }
}
