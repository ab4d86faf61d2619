// A namespace that BuildingBeingBuilt.cs imports but takes nothing from; declared so the using resolves.
namespace GlobalAction
{
}
