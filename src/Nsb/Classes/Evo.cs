/*
 * Carries one value of any type in the public Value field.
 */
using System;

namespace Nsb.Classes
{
    public class Evo
    {
        public object Value;
    }
}
