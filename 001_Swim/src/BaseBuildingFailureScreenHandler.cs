/// <summary>
/// The lose screen of a base-defence mission; shown like the other failure screens.
/// </summary>
public class BaseBuildingFailureScreenHandler : FailureScreenHandler
{
}
