/*
 * Filters customer visits by a status given as a plain string.
 */
namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerVisitRequest
    {
        public string VisitStatus { get; set; }
    }
}
