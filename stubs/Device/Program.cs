// Stand-in for the phone: starts the app from its manifest and takes commands from standard input.
using System;
using System.Text;

namespace Device
{
    public static class Program
    {
        /// <summary>Options: --sdk N (API level, default 28), --files DIR (the app's files folder, kept between starts), --settle MS.</summary>
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            using (var phone = new Phone())
            {
                Console.WriteLine(phone.Start(args));
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }
                    Console.WriteLine(phone.Run(line));
                    if (line == "quit")
                    {
                        break;
                    }
                }
            }
            return 0;
        }
    }
}
