// A namespace that CollectibleHandler.cs imports but takes nothing from; declared so the using resolves.
namespace ZalviRel2
{
}
