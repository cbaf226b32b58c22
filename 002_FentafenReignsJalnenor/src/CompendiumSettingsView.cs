/*
 * Compendium page that adds nothing to its base view.
 */
namespace Fentafen.Reigns.Jalnenor
{
    public class CompendiumSettingsView : CompendiumContentBaseView 
    {
    }
}
