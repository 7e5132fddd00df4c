using System;
using System.IO;

namespace Play
{
    /// <summary>
    /// The start: `dotnet run --project play -- FILE` reads action lines from FILE, or from standard
    /// input without one, and plays them on the game.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Host.Boot();
            string line;
            while (!Host.Stopped && (line = input.ReadLine()) != null)
            {
                int comment = line.IndexOf('#');
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                Host.Do(line);
            }
            return 0;
        }
    }
}
