/*
 * Plain value type grouping a plugin's name, path and type strings.
 */
namespace OBMETRO.CyroBex.Realization
{
	public struct PluginElement
	{
		public string Name;
		public string Path;
		public string Type;
	}
}
