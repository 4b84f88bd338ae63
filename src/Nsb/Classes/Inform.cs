/*
 * Formats a message with String.Format and writes it to the debug output, or to standard error
 * with an "Error: " prefix.
 */
using System;

namespace Nsb.Classes
{
    public static class Inform
    {
        public static void Debug(string format, params object[] args) {
            System.Diagnostics.Debug.WriteLine(String.Format(format, args));
        }
        public static void Error(string format, params object[] args) {
            Console.Error.WriteLine("Error: " + String.Format(format, args));
        }
    }
}
