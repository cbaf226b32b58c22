// Stand-in for the studio framework's UI namespaces that the game imports but takes no type from (Scaffold.UI.Footers, Scaffold.UI.UGUI).
namespace Scaffold.UI.Footers
{
}

namespace Scaffold.UI.UGUI
{
}
