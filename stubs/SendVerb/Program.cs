// Stand-in for the codec tool SendVerb.exe, which sends one HD Audio verb to the codec, a device
// that is not here. It takes the verb (8 hex digits) and records it, one a line, in SendVerb.log
// beside itself; anything else is refused with exit code 1.
using System;
using System.Globalization;
using System.IO;

namespace SendVerb
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            uint verb;
            if (args.Length != 1 || args[0].Length != 8 || !uint.TryParse(args[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out verb))
            {
                Console.Error.WriteLine("usage: SendVerb XXXXXXXX");
                return 1;
            }
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SendVerb.log");
            File.AppendAllText(log, verb.ToString("X8") + Environment.NewLine);
            return 0;
        }
    }
}
