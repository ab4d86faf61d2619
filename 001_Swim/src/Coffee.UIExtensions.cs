// A namespace that TrophyTileContainer.cs imports but takes nothing from; declared so the using resolves.
namespace Coffee.UIExtensions
{
}
