// Stand-in for the game, Vecter.exe, which is not part of this project: it records that it was
// started, with its own path, as a line of started.log in its working folder, and ends.
using System;
using System.IO;
using System.Reflection;

static class Program
{
    static void Main()
    {
        File.AppendAllText("started.log", Assembly.GetEntryAssembly().Location + Environment.NewLine);
    }
}
