/*
 * Registers itself as a service and turns the current game context's region indices into region,
 * city, town, village and river name IDs and their localised names. SelectRegion picks those
 * indices at random and writes them into a Context. ReplaceText then puts the localised names in
 * place of the {region...} placeholders.
 */
namespace Fentafen.Reigns.Jalnenor
{
	using System.Linq;
	using Packages.ReignsCore.Runtime.Data;
	using UnityEngine;
	using ReignsCore.DoD;
	using Scaffold;

	/// <summary>
	/// The grouped data set that represents the regions of the world the game takes place in.
	/// </summary>
	public class RegionManager: MonoBehaviour
	{
		private void Awake()
		{
			Services.Register(this);
		}

		private void OnDestroy()
		{
			Services.Unregister(this);
		}

		/// <summary>
		/// ElementAtOrDefault returns null for -1 or for any index out of range, so without a
		/// current context Region and every ID and name below are null.
		/// </summary>
		public RegionData Region => m_Regions.ElementAtOrDefault(Context?.region ?? -1);
		public string RegionID => Region?.RegionNameID;
		public string CityID => Region?.CityNameIDs.ElementAtOrDefault(Context?.regionCity ?? -1);
		public string TownID => Region?.TownNameIDs.ElementAtOrDefault(Context?.regionTown ?? -1);
		public string VillageID => Region?.VillageNameIDs.ElementAtOrDefault(Context?.regionVillage ?? -1);
		public string RiverID => Region?.RiverNameIDs.ElementAtOrDefault(Context?.regionRiver ?? -1);

		public string RegionName => LocalisationManager?.GetGeneralLoc(RegionID)?.GetValue();
		public string CityName => LocalisationManager?.GetGeneralLoc(CityID)?.GetValue();
		public string TownName => LocalisationManager?.GetGeneralLoc(TownID)?.GetValue();
		public string VillageName => LocalisationManager?.GetGeneralLoc(VillageID)?.GetValue();
		public string RiverName => LocalisationManager?.GetGeneralLoc(RiverID)?.GetValue();

		/// <summary>
		/// Random selection but should be seeded by the existing Unity random seed
		/// </summary>
		public void SelectRegion(Context context)
		{
			// Random.Range with int arguments excludes the upper bound, so with four regions the
			// index is 0 to 3.
			int regionIndex = Random.Range(0, m_Regions.Length);
			RegionData region = m_Regions[regionIndex];
			int city = Random.Range(0, region.CityNameIDs.Count);
			int town = Random.Range(0, region.TownNameIDs.Count);
			int village = Random.Range(0, region.VillageNameIDs.Count);
			int river = Random.Range(0, region.RiverNameIDs.Count);

			// Only the context passed in is changed, which is not necessarily the current one.
			context.region = regionIndex;
			context.regionCity = city;
			context.regionTown = town;
			context.regionVillage = village;
			context.regionRiver = river;
		}

		public string ReplaceText(string value)
		{
			if (m_GameModel.Ref.CurrentContext == null) return value;
			if (value == null) return value;
			// Strings that contain no "{region" text are returned unchanged, without any lookups.
			if (!value.Contains("{region")) return value;

			// A name that resolves to null removes its placeholder, because string.Replace treats
			// a null replacement as empty.
			value = value.Replace("{region}", RegionName);
			value = value.Replace("{region_city}", CityName);
			value = value.Replace("{region_town}", TownName);
			value = value.Replace("{region_village}", VillageName);
			value = value.Replace("{region_river}", RiverName);

			return value;
		}

		#region Implementation

		[SerializeField] private RegionData[] m_Regions;
		
		private IGameModel GameModel => m_GameModel.Ref;
		private Context Context => GameModel?.CurrentContext;
		private ServiceRef<IGameModel> m_GameModel;

		private LocalisationManager LocalisationManager => m_LocalisationManager.Ref;
		private ServiceRef<LocalisationManager> m_LocalisationManager;
		#endregion
	}
}
