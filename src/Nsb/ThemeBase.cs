using System;

namespace Nsb
{
    //  base of the theme classes, which link to it with Helpers.StaticInheritClass
    public class ThemeBase
    {
    }
}
