/*
 * Enterprise name constants; SolreNia's stored value differs from its member name.
 */
namespace SydaRel.Infopoint.Base.Core
{
    public static class Enterprises
    {
        public const string PELVADOR = "PELVADOR";
        public const string SolreNia = "CPRO";
    }
}
