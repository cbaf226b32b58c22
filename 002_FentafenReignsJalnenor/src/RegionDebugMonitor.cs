/*
 * Lists the current location and region names. GetLabel notes a missing context or location
 * manager in red but keeps going, then calls GetLocation and GetRegion. Each of these fetches its
 * services again and appends its own block to the shared m_Output. Missing services turn into
 * blank values or an error-styled None, never an early return.
 */
using System.Text;
using Scaffold;
using Scaffold.DebugMonitors;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
    public class RegionDebugMonitor : BaseDebugMonitor
    {
        public override string Id => "region";
        public override string Title => "Region";

        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<LocationManager> m_LocationManager;
        private ServiceRef<RegionManager> m_RegionManager;

        protected override string GetLabel(Config config)
        {
            m_Output.Clear();
            var context = Services.Get<IGameModel>(false)?.CurrentContext;
            var locationManager = Services.Get<LocationManager>(false);

            if (context == null) {
                m_Output.AppendLine(config.Red("No Context"));
            }
            if (locationManager == null) {
                m_Output.AppendLine(config.Red("No Location Manager"));
            }

            GetLocation(config);
            GetRegion(config);

            return $"{m_Output.TrimEnd()}";
        }

        private void GetLocation(Config config)
        {
            var context = Services.Get<IGameModel>(false)?.CurrentContext;
            var locationManager = Services.Get<LocationManager>(false);

            m_Output.AppendLine("Location:");
            // Node shows the context's location and Current shows the location manager's; either
            // is blank when its source is missing.
            m_Output.AppendLine($"  Node: {context?.location}");
            m_Output.AppendLine($"  Current: {locationManager?.Location}");
            m_Output.AppendLine();
        }

        private void GetRegion(Config config)
        {
            var context = Services.Get<IGameModel>(false)?.CurrentContext;
            var regionManager = Services.Get<RegionManager>(false);

            // A missing manager or a null name becomes an error-styled None. Each line then shows
            // the name beside the context's matching field in parentheses.
            var regionName = regionManager?.RegionName ?? config.Error("None");
            var cityName = regionManager?.CityName ?? config.Error("None");
            var townName = regionManager?.TownName ?? config.Error("None");
            var villageName = regionManager?.VillageName ?? config.Error("None");
            var riverName = regionManager?.RiverName ?? config.Error("None");

            m_Output.AppendLine("Region:");
            m_Output.AppendLine($"  Region: {config.Green(regionName)} ({context?.region})");
            m_Output.AppendLine($"  City: {config.Green(cityName)} ({context?.regionCity})");
            m_Output.AppendLine($"  Town: {config.Green(townName)} ({context?.regionTown})");
            m_Output.AppendLine($"  Village: {config.Green(villageName)} ({context?.regionVillage})");
            m_Output.AppendLine($"  River: {config.Green(riverName)} ({context?.regionRiver})");
            m_Output.AppendLine();
        }

        private readonly StringBuilder m_Output = new StringBuilder();
    }
}
