/*
 * Contract for creating plugin objects from a type, optionally given a path.
 */
namespace OBMETRO.CyroBex.Specification
{
	public interface IPluginFactory
	{
		object CreatePlugin(object type);
		object CreatePlugin(string type, string path);
	}
}
