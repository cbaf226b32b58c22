/*
 * Credits panel that takes all its screen and back-button behaviour unchanged from the base view.
 */
using Fentafen.Reigns;

namespace Fentafen.Reigns.Jalnenor
{
    public class TitleCreditsMenuView : TitleContentBaseView
    {

    } // class
} // namespace
