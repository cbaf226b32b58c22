/*
 * Settings panel that relies entirely on the base view's screen hooks and back button.
 */
namespace Fentafen.Reigns.Jalnenor
{
    public class TitleSettingsMenuView : TitleContentBaseView
    {


    } // class
} // namespace
