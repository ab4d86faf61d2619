/*
 * Each of the three handlers marks the player as cheating in GameData and sends a "cheater.action"
 * event through the SWRVE class. The event's "type" parameter names the kind of detection: speed,
 * time or currency.
 */
using UnityEngine;

public class HackAlert : MonoBehaviour
{
	public void SpeedHackDetected() {
		GameData.Instance.SetInfoAboutIsCheatingPlayer(true);
		var eventBuilder1 = new SWRVE.EventBuilder ();
		eventBuilder1.AddParam ("type", "speedChanger");
		SWRVE.SendEvent ("cheater.action", eventBuilder1);
	}
	
	public void TimeHackDetected() {
		GameData.Instance.SetInfoAboutIsCheatingPlayer(true);
		var eventBuilder2 = new SWRVE.EventBuilder ();
		eventBuilder2.AddParam ("type", "timeChanger");
		SWRVE.SendEvent ("cheater.action", eventBuilder2);
	}
	
	public void ObscuredHackDetected() {
		GameData.Instance.SetInfoAboutIsCheatingPlayer(true);
		var eventBuilder3 = new SWRVE.EventBuilder ();
		eventBuilder3.AddParam ("type", "illegalCurrency");
		SWRVE.SendEvent ("cheater.action", eventBuilder3);
	}

}
