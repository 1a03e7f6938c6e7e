namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Custom commands the service controller sends to the service (codes 128 to 255).
    /// </summary>
    public enum CustomCommands
    {
        /// <summary>
        /// Sent by /u before the service is stopped: the client processes still running are
        /// killed, because the program is being removed.
        /// </summary>
        StopProcesses = 129
    }
}
