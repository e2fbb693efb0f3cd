// Stand-in for the phone: starts the app and takes commands from the console (see DeviceSession for the commands).
using System;

namespace Device
{
    public static class Program
    {
        // dotnet run --project stubs/Device [-- --server http://127.0.0.1:PORT] [--data DIR]
        public static void Main(string[] args)
        {
            string server = null, data = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server") server = args[i + 1];
                if (args[i] == "--data") data = args[i + 1];
            }

            var session = new DeviceSession(server, data);
            Console.WriteLine(session.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(session.Execute(line));
            }
            session.Stop();
        }
    }
}
