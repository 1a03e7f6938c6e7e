using System;
using System.Linq;

namespace OBMETRO.Sheduler
{
    static class Loader
    {
        static void Main(string[] args)
        {
            // The handler must be attached before Program.Start so assemblies it needs can be
            // resolved.
            AppDomain.CurrentDomain.AssemblyResolve += FindAssem;
            Program.Start(args);
        }

        /// <summary>
        /// Находим синхронизационную библиотеку в каталоге синхронизация! Значит ни в коем случае эта библиотека не должна быть в корневом каталоге.
        /// </summary>
        static System.Reflection.Assembly FindAssem(object sender, ResolveEventArgs args)
        {
            string assemblyName = new System.Reflection.AssemblyName(args.Name).Name;
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.IO.Path.Combine(@"synchronization\", string.Concat(new[] { assemblyName + ".dll" })));

            // Returning null lets other resolvers or the default failure apply.
            if (!System.IO.File.Exists(path))
                return null;

            // LoadFrom uses the path under the application base directory.
            return System.Reflection.Assembly.LoadFrom(path);
        }
    }
}
