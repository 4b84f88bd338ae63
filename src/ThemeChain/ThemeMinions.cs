/*
 * Extends ThemeBase with fixed English titles and a delete-confirmation message for the slide and
 * page controls.
 */
namespace ThemeChain
{
    using jQueryApi;
    using Minions.Classes;
    using Nsb;
    using Nsb.Classes;
    using System.Html;
    using System.Runtime.CompilerServices;
    using System.Serialization;

    [IgnoreNamespace]
    public class ThemeMinions : ThemeBase
    {
        /// <summary>
        /// Runs when the class's statics initialise and passes both type names by string; the bool
        /// result is kept in Initialized.
        /// </summary>
        private static readonly bool Initialized = Helpers.StaticInheritClass(typeof(ThemeMinions).Name, typeof(ThemeBase).Name);
#pragma warning disable 414
        public const string AddSlideTitle = "Add a slide";
        public const string NextSlideTitle = "Next slide";
        public const string PrevSlideTitle = "Previous slide";
        public const string RemSlideTitle = "Remove this slide";
        public const string DeleteMsg = "Delete this slide for sure?";
        public const string PageAddBtnTitle = "add new page";
        public const string PageCancelBtnTitle = "cancel page changes";
        public const string PageAddDoneTitle = "apply changes";
    }
}
