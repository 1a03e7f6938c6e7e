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
        ChicagotoMT = 11
    }
}
