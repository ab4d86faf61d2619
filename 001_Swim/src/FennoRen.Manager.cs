// A namespace that ShopLocalVerification.cs imports but takes nothing from; declared so the using resolves.
namespace FennoRen.Manager
{
}
