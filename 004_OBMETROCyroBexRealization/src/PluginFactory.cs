/*
 * Creates objects from type names by reflection through one lazily created shared instance. The
 * path overload adds a non-blank path to the app domain's private search path if it is not yet
 * listed, then uses the type-only overload.
 */
using System;
using System.Linq;
using OBMETRO.CyroBex.Specification;

namespace OBMETRO.CyroBex.Realization
{
	public sealed class PluginFactory : IPluginFactory
	{
		private PluginFactory()
		{ }

		public object CreatePlugin(object type)
		{
	        // Unresolved type names and constructor failures both return null.
	        try { return Activator.CreateInstance(Type.GetType(type.ToString()));
	        } catch { return null; }
		}

		public object CreatePlugin(string type, string path)
		{
			if (path == null)
				return CreatePlugin(type);			
            if (path.Trim() == string.Empty)
                return CreatePlugin(type);

			bool exists = false;
			if (AppDomain.CurrentDomain.RelativeSearchPath != null)
			{
				string[] existentPaths = AppDomain.CurrentDomain.RelativeSearchPath.Split(';');
                // Matching ignores case and surrounding spaces, so a listed path is not appended
                // again.
                if (existentPaths.Any(s => s.Trim().ToLower() == path.Trim().ToLower()))
				{
					exists = true;
				}
			}
		    if (!exists)
            { 
               AppDomain.CurrentDomain.AppendPrivatePath(path);

            }

			return CreatePlugin(type);
		}

        private static PluginFactory _uniqueInstance;

        public static PluginFactory GetUniqueInstance()
        {
            return _uniqueInstance ?? (_uniqueInstance = new PluginFactory());
        }
		
	}
}
