/*
 * Six plugin kinds, implicitly numbered from zero, including None and DestinationAndSource.
 */
namespace OBMETRO.CyroBex.Realization
{
	public enum PluginType
	{
		Source,
		Destination,
		Mapping,
		Log,
        None,
        DestinationAndSource
	}
}
