namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// The operation type a storage read travels with: one item, all items, or an aggregate.
    /// </summary>
    public enum HttpPostGetMethodNames
    {
        Get,
        GetAll,
        GetAggregate
    }
}
