/*
 * Compendium credits page, adding no behaviour beyond its CompendiumContentBaseView base.
 */
namespace Fentafen.Reigns.Jalnenor
{
	public class CompendiumCreditsView : CompendiumContentBaseView
	{
	}
}
