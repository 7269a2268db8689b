// The example host's start: reads commands from standard input (see README) and plays them.
// Options: --prefs FILE (saved values, default game.prefs here), --seed N (fixed random numbers).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string prefs = "game.prefs";
        int? seed = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--prefs") prefs = args[i + 1];
            else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
        }
        var host = new Host(System.IO.Path.GetFullPath(prefs), seed);
        string line;
        while (!host.Ended && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line.Trim());
            try { host.Run(line); }
            catch (Exception e) when (e is ArgumentException || e is FormatException) { Console.WriteLine("! " + e.Message); }
        }
        host.Run("quit");
        return 0;
    }
}
