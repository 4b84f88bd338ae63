using System;

namespace Nsb.Classes
{
    public static class Formulas
    {
        private static int _idCount;

        //  a fresh id on each read
        public static string NewId {
            get { return "Id" + (++_idCount); }
        }
    }
}
