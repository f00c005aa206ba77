// Part of 004's binding, missing from the first commit: StarIoExt.cs returns the command builder
// protocol ISCBBuilder, which the commit's excerpt of the binding does not define. Nothing in the
// app calls the builder, so the protocol is declared without members.
namespace ZalvoVel.iOS
{
    /// <summary>
    /// The printer command builder that <c>StarIoExt.CreateCommandBuilder</c> returns.
    /// </summary>
    public interface ISCBBuilder
    {
    }
}
