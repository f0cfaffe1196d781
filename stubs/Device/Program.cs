// Stand-in for the Android device (no Android here): starts EventApp as Android would and lets a user drive it
// from standard input, printing the screen after each command.
//   dotnet run --project stubs/Device -- [--server http://127.0.0.1:5080] [--data <folder>]
// Commands: screen | tap <id or text> | type <id> <text> | item <list id> <n> | back | wait | quit
using System;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:5080";
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server")
                    server = args[i + 1];
                else if (args[i] == "--data")
                    data = args[i + 1];
            }
            var phone = new Phone(server, data);
            phone.Start();
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (line == "quit")
                    break;
                try
                {
                    Console.WriteLine(phone.Command(line));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("! " + ex.Message);
                }
            }
            return 0;
        }
    }
}
