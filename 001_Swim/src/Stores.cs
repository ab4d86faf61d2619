// A namespace that LiveEventsController.cs imports but takes nothing from; declared so the using resolves.
namespace Stores
{
}
