/*
 * Maps a bearer to the first enumerated BearerPortraitTags key that has the same portrait tag, so
 * variants sharing a portrait collapse to one key.
 */
using System.Linq;
using Fentafen.Reigns.Jalnenor;

public static class BearerTypeHelper
{
	public static BearerType CollapseForPortraits(this BearerType bearer)
	{
		var gameData = Scaffold.Services.Get<GameManager>().GameModel.BearerData;

		var tag = gameData.BearerPortraitTags[bearer];
		var matches = gameData.BearerPortraitTags.Where(entry => entry.Value == tag);

		return matches.FirstOrDefault().Key;
	}
}
