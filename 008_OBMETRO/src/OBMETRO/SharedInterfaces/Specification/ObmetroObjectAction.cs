namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Values are explicit and start at 1, so default(ObmetroObjectAction), which is 0, is not a named
    /// action. Keep the numbers fixed, because stored or transmitted values rely on them.
    /// </summary>
    public enum ObmetroObjectAction
    {
        Up = 1,
        Down = 2,
        Full = 3,
        New = 4,
        FullWithMerge = 5,
        NewWithMerge = 6,
        Update = 7,
        MTtoAS = 8,
        AStoMT = 9,
        MTtoChicago = 10,
        ChicagotoMT = 11,
        REMOVE_RC = 12,
        // Table actions the engine (cyroBex) describes objects by.
        Create = 13,
        Edit = 14,
        Delete = 15,
        Insert = 16,
        NamedTable = 17,
        // Every action: the transport sorts all schema tables under it (010).
        All = 18,
        // A copy of an object: the sync transport (012) loads it like Create, new records only.
        Copy = 19
    }
}
