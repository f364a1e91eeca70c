// Stand-in for the device's screen and touch: the console. Not Unity's code.
using System;

namespace UnityEngine
{
    public static class ConsoleScreen
    {
        /// <summary>Runs the frame loop, taking typed lines until "quit" or the end of input.</summary>
        public static void Run()
        {
            Player.Run(1f);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                Player.Run(float.TryParse(line.Replace("wait", "").Trim(), out var s) ? s : 1f);
        }
    }
}
