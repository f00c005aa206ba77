namespace SydaRel.Infopoint.Base
{
    /// <summary>
    /// Values are pinned explicitly, so a new member can be added at any number without shifting
    /// the others.
    /// </summary>
    public enum MethodOperations
    {
        Delete = 0,
        DeleteAll = 1,
        Execute = 2,
        Get = 3,
        GetAll = 4,
        GetAggregate = 5,
        Process = 6,
        Save = 7,
        SaveAll = 8,
        Validate = 9,
        True = 10,
        False = 11,
        Generate = 12
    }
}
