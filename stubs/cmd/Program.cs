// Stand-in for the Windows command shell cmd.exe, part of the Windows host, which is not here.
// It takes only "/c program arguments...": it starts the program with those arguments, waits for
// it and returns its exit code.
using System;
using System.Diagnostics;

namespace cmd
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || !string.Equals(args[0], "/c", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("usage: cmd /c program [arguments]");
                return 1;
            }
            ProcessStartInfo info = new ProcessStartInfo(args[1], string.Join(" ", args, 2, args.Length - 2));
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
