// The stand-in phone (stubs/Phone): the program users start. It reads commands, one a line, from
// standard input, echoes each with "> " and prints the screen after it; the main thread keeps
// running the app's work between commands.
//   dotnet run --project stubs/Phone -- --server http://127.0.0.1:5080 [--data DIR]
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace EvroRa.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null, data = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: EvroRa.Phone [--server URL] [--data DIR]");
                    return 2;
                }
            }

            // --server sets EVRORA_SERVER_URL only when it is not set already.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("EVRORA_SERVER_URL"))) server = null;
            var phone = new Phone();
            phone.Start(server, data);
            Console.Write(phone.Show());

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            using (phone.MainThread.Enter())
            {
                while (true)
                {
                    phone.MainThread.Drain();
                    if (!lines.TryTake(out var command, 50))
                    {
                        if (lines.IsCompleted) break;
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(command) || command.TrimStart().StartsWith("#")) continue;
                    Console.WriteLine("> " + command.Trim());
                    if (command.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
                    Console.Write(phone.Run(command));
                    Console.Out.Flush();
                }
            }

            return 0;
        }
    }
}
