// The example host: starts the game at scene 0 ("hub"), or at the scene named on the command line,
// on the engine stand-in, and takes typed commands from standard input (see Session.Help).
// --fresh forgets the saved prefs first.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Session.Register();
        Host.Reset();
        if (args.Contains("--fresh")) PlayerPrefs.DeleteAll();
        Host.Start(args.FirstOrDefault(a => !a.StartsWith("--")));
        Host.Frame();
        var session = new Session(Console.Out);
        Console.WriteLine(Session.Help);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!session.Run(line)) return 0;
        Application.Quit();
        return 0;
    }
}
