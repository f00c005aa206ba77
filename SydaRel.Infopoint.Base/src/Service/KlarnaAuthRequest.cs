/*
 * Carries an authorization id, a business id and a visit id. FinalizeRequired is a string, not a
 * bool.
 */
#region"USING DIRECTIVES".

using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
	public class KlarnaAuthRequest
	{
	   public string AuthId { get; set; }

	   public string BusinessId { get; set; }

	   public string FinalizeRequired { get; set; }
        
       public string VisitId { get; set; }
    }
    
}
