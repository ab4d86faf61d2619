// A namespace that BaseBuildingMenuNotificationHintHandler.cs imports but takes nothing from; declared so the using resolves.
namespace DarkTonic.MasterAudio
{
}
