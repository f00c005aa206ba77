/*
 * Searches a business's customers by free text, with a flag for automobile businesses.
 */
#region"USING DIRECTIVES".

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerSearchRequest
    {
        public string BusinessId { get; set; }
        public string SearchText { get; set; }
        public bool IsAutomobileBusiness { get; set; }
    }
}
