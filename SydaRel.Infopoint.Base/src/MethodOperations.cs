/*
 * Names operations, each with a fixed integer, so code that stores or compares the number keeps
 * meaning the same operation. An unset field reads as Delete, which is value 0.
 */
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
        Generate = 12,
        SelectOne = 13,
        SelectAll = 14,
        NoAccessCheckList = 15,
        HardDeleteAll = 16,
        GetConflictingJobcard = 17,
        Post = 18,
        Add = 19,
        PostTokenBearer = 20,
        API = 21,
        Put = 22,
        Select = 23,
        Create = 24,
        Task = 25,
        End = 26,
        /// <summary>
        /// Value 27 is skipped between End and Edit, so casting 27 to this type gives an unnamed
        /// value that Enum.IsDefined rejects.
        /// </summary>
        Edit = 28,
        Authorized = 29,
        Service = 30,
        /// <summary>
        /// Value 31 is skipped as well, so PATCH comes two steps after Service at 30.
        /// </summary>
        PATCH = 32,
        Update = 33,
        Single = 34,
        Payment = 35,
        Generic = 36,
        Account = 37,
        Login = 38,
        Status = 39,
        UpdateBusinessInfo = 40,
        DownloadBulkData = 41,
        Business = 42,
        Insert = 43,
        TransactionPost = 44,
        BusinessUpdate = 45,
        AddEdit = 46,
        Confirm = 47,
        Send = 48
    }
}
