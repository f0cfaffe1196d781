using System;

namespace EventApp.Core.HelperClasses
{
    public static class Logger
    {
        public static void PrintConsoleMessage(string message)
        {
            System.Diagnostics.Debug.WriteLine("EventApp: " + message);
        }

        public static void PrintErrorMessage(string message)
        {
            Console.Error.WriteLine("EventApp error: " + message);
        }
    }
}
