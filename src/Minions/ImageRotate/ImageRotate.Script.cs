/*
 * Declares a jQuery object type with a Rotate call that takes either an angle or an options
 * dictionary.
 */
namespace Minions.ImageRotate
{
    using jQueryApi;
    using System.Collections;
    using System.Html;
    using System.Runtime.CompilerServices;

    [IgnoreNamespace]
    [Imported]
    public sealed class IRot : jQueryObject
    {
        [AlternateSignature]
        public extern jQueryObject Rotate(int angle);
        public jQueryObject Rotate(Dictionary options)
        {
            return null;
        }
    }
}
