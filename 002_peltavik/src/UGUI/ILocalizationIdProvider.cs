/*
 * Contract for components that supply a text ID through GetTextID.
 */
namespace peltavik.UGUI
{
    public interface ILocalizationIDProvider
    {
        string GetTextID();
    }
}
