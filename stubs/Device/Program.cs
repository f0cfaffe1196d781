// Stand-in for the Android device (no Android here): starts EventApp as Android would and lets a user drive it
// from standard input, printing the screen after each command (each screen ends with an empty line). What the app
// writes on its console goes to standard error, as an Android app's goes to the device's log, not its screen.
//   dotnet run --project stubs/Device -- [--server http://127.0.0.1:5080] [--data <folder>] [--link <event's link>]
// Commands: screen | tap <id or text> | type <id> <text> | item <list id> <n> | drag <list id> <from> <to> | swipe <pager id> <n> | scan <text> | network on|off
//   | push <key>=<value> ... | notification <id> | timezone <zone> | back | wait | quit
using System;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:5080";
            string data = null;
            string link = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server")
                    server = args[i + 1];
                else if (args[i] == "--data")
                    data = args[i + 1];
                else if (args[i] == "--link")
                    link = args[i + 1];
            }
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            var phone = new Phone(server, data);
            phone.Start(link);
            screen.WriteLine(phone.Screen() + "\n");
            // the user types while the app goes on running on its main loop
            var lines = new System.Collections.Concurrent.BlockingCollection<string>();
            new System.Threading.Thread(() =>
            {
                string typed;
                while ((typed = Console.ReadLine()) != null)
                {
                    lines.Add(typed);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (!lines.IsCompleted)
            {
                if (!lines.TryTake(out var line))
                {
                    phone.Idle();
                    continue;
                }
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (line == "quit")
                    break;
                try
                {
                    screen.WriteLine(phone.Command(line) + "\n");
                }
                catch (Exception ex)
                {
                    screen.WriteLine("! " + ex.Message + "\n");
                }
            }
            return 0;
        }
    }
}
