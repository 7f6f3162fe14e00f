// Stand-in for the phone: starts the app from its manifest and takes commands from standard input.
using System;
using System.Text;
namespace Device
{
    public static class Program
    {
        /// <summary>
        /// Options: --sdk N, --files DIR, --settle MS, --deny PERMISSION[,PERMISSION] (see Phone.Start); one command a line on stdin.
        /// </summary>
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            using var phone = new Phone();
            Console.WriteLine(phone.Start(args));
            string line;
            while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
            {
                if (line.Length == 0) { continue; }
                if (Console.IsInputRedirected) { Console.WriteLine("> " + line); }
                Console.WriteLine(phone.Run(line));
            }
            return 0;
        }
    }
}
