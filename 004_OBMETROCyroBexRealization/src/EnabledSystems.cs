/*
 * Values run one to four, so default zero matches no member.
 */
namespace OBMETRO.CyroBex.Realization
{
    public enum EnabledSystems
    {
        None = 1,
        Repl = 2,
        Sync = 3,
        ReplAndSync = 4
    }
}
