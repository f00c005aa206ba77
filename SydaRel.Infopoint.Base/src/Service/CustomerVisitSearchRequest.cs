/*
 * Searches a business's customer visits by free text.
 */
#region"USING DIRECTIVES".

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerVisitSearchRequest
    {
        public string BusinessId { get; set; }
        public string SearchText { get; set; }
    }
}
