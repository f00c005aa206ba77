/*
 * Selects check-ins by business id and branch id, both plain strings.
 */
namespace SydaRel.Infopoint.Base.Service
{
    public class CheckInsRequest
    {
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
    }
}
