using System.IO;

namespace Example
{
    public static class GiMode
    {
        public static int Run(TextReader input, TextWriter output) => 0;
    }
}
