namespace OBMETRO.SQLiteTransport.Realization
{
    /// <summary>
    /// Document status as stored in DocJournal.idStatus. Status 1 is the saved document that wins
    /// over others with the same outercode; status 3 is passed on as deleted.
    /// </summary>
    public enum DocumentStates
    {
        Draft = 2,
        Deleted = 3
    }
}
