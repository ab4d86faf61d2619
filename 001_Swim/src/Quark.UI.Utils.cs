// A namespace that MissionStarUIHandler.cs imports but takes nothing from; declared so the using resolves.
namespace Quark.UI.Utils
{
}
