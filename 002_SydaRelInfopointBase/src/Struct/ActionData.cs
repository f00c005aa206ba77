using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Enums;

namespace SydaRel.Infopoint.Base.Struct
{
	/// <summary>
	/// Has no members; it serializes as an empty JSON object.
	/// </summary>
	public class ActionData
	{
    }
}
