using System;
using System.Linq;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The first argument without a leading "--" picks the mode; with none, Scene_Desk.
            var mode = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "Scene_Desk";
            if (mode == "gi") return GiMode.Run(Console.In, Console.Out);
            ExampleScenes.Start(mode, args.Contains("--plain-camera"));
            Commands.Run(Console.In, Console.Out);
            return 0;
        }
    }
}
