using System;
using System.Collections;

namespace Nsb.Classes
{
    public static class Helpers
    {
        private static readonly Dictionary StaticParents = new Dictionary();

        //  JavaScript does not inherit statics: links the child class to its parent's once;
        //  false when either name is no class or the child is linked already
        public static bool StaticInheritClass(string childName, string parentName) {
            if (StaticParents[childName] != null) return false;
            try {
                Script.Eval(childName);
                StaticParents[childName] = Script.Eval(parentName);
            } catch (Exception) {
                return false;
            }
            return true;
        }
    }
}
