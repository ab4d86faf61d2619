/// <summary>
/// What the base-defence results screen asks of the controller.
/// </summary>
public partial class BaseController
{
	/// <summary>
	/// The reward of the live attack on the base. No code of the game runs an attack on the base
	/// (BaseIsUnderRealtimeAttack is never set), so the reward is the inactive, empty one: no
	/// coins and no crystals.
	/// </summary>
	public BaseAttackReward GetLiveAttackReward()
	{
		return new BaseAttackReward();
	}

	/// <summary>
	/// The player may move and act again after the results.
	/// </summary>
	public void UnFreezePlayer()
	{
		PlayerIsFreezed = false;
	}
}
