namespace Burn
{
    public static class Program
    {
        /// <summary>
        /// Burn's entry: runs the bundle with the given command line and returns the exit code the
        /// bootstrapper application quit with.
        /// </summary>
        public static int Main(string[] args)
        {
            return new StandInEngine(args).Run();
        }
    }
}
