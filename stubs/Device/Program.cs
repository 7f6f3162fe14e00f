// Stand-in for the phone: starts the app from its manifest and takes commands from standard input.
namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
