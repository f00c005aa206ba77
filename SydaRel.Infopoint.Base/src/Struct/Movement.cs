/*
 * Movement relative to a point; explicit values make None the zero default.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    public enum Movement
    {
        None = 0,
        Stationary = 1,
        Toward = 2,
        Away = 3
    }
}
