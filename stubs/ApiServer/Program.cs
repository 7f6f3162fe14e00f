// Stand-in for the ordering API server: a small HTTP service on the loopback address it is given.
namespace ApiServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerHost.Run(args);
        }
    }
}
