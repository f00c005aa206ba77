/*
 * Declares an empty class with no members of its own.
 */
using Newtonsoft.Json;

namespace SydaRel.Infopoint.Base.Struct
{
	public class ActionData
	{
    }
}
