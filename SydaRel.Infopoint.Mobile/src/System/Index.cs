/*
 * Declares an empty System.Index class with only a parameterless constructor.
 */
namespace System
{
    public class Index
    {
        public Index()
        {
        }
    }

}
