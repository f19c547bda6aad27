using System.IO;

namespace Example
{
    public static class Commands
    {
        public static void Run(TextReader input, TextWriter output) { }
    }
}
