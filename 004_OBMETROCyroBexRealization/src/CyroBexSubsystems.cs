/*
 * Declares five subsystem values, numbered implicitly from zero in listed order.
 */
namespace OBMETRO.CyroBex.Realization
{
	public enum CyroBexSubsystems
	{
		BusinessLayer,
        DataLayer,
        General,
        None,
        PresentationLayer
    }
}
