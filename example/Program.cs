// The host's part: the console program standing where AutoCAD is.
using System;

namespace AcMrHost
{
    /// <summary>
    /// Runs the console AutoCAD command line on the standard input and output
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            new Host().Run(Console.In, Console.Out);
        }
    }
}
