using System;
using System.Collections;

namespace Nsb.Classes
{
    public static class Exceptions
    {
        public static string Format(string message, string fn) {
            return String.Format("{0} in {1}", message, fn);
        }
        //  the name of the function whose script arguments are given
        public static string Fn(object arguments) {
            return (string)((Dictionary)arguments)["callee"];
        }
    }
}
