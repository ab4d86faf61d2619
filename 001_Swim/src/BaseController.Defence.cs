using System;

/// <summary>
/// What the base-defence results screen asks of the controller.
/// </summary>
public partial class BaseController
{
	/// <summary>
	/// The reward of the live attack on the base. No code of the game runs an attack on the base
	/// (BaseIsUnderRealtimeAttack is never set), so no reward is ever earned to give here.
	/// </summary>
	public BaseAttackReward GetLiveAttackReward()
	{
		throw new NotImplementedException("base: no code of the game runs an attack on the base, so it earns no reward (issue 7)");
	}

	/// <summary>
	/// The player may move and act again after the results.
	/// </summary>
	public void UnFreezePlayer()
	{
		PlayerIsFreezed = false;
	}
}
