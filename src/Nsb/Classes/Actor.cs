/*
 * Holds a jQueryObject in its public Element field, nothing else.
 */
using System;
using jQueryApi;

namespace Nsb.Classes
{
    public class Actor
    {
        public jQueryObject Element;
    }
}
