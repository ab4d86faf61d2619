// A namespace that ShopVerificationOnSWIM.cs imports but takes nothing from; declared so the using resolves.
namespace SelroVex
{
}
