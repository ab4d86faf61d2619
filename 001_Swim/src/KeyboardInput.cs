/*
 * Only in debug builds, lets the A, S and D keys trigger the skill slots on three assigned
 * buttons, standing in for pressing those buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyboardInput : MonoBehaviour {

	public Button skillActionNr1;
	public Button skillActionNr2;
	public Button skillActionNr3;

	void Update()
	{
		if (Debug.isDebugBuild)
		{
			if (Input.GetKeyUp(KeyCode.A))
			{
				// The button is checked for null before GetComponent is called, so a button left
				// unassigned, or one without a SkillSlot, just ignores its key.
				SkillSlot skillSlot = skillActionNr1 != null ? skillActionNr1.GetComponent<SkillSlot>() : null;
				if (skillActionNr1 != null && skillSlot != null)
				{
					skillSlot.activated();
				}
			}
		
			if (Input.GetKeyUp(KeyCode.S))
			{
				SkillSlot skillSlot = skillActionNr2 != null ? skillActionNr2.GetComponent<SkillSlot>() : null;
				if (skillActionNr2 != null && skillSlot != null)
				{
					skillSlot.activated();
				}
			}
			if (Input.GetKeyUp(KeyCode.D))
			{
				SkillSlot skillSlot = skillActionNr3 != null ? skillActionNr3.GetComponent<SkillSlot>() : null;
				if (skillActionNr3 != null && skillSlot != null)
				{
					skillSlot.activated();
				}
			}

			if (Input.GetKeyUp(KeyCode.P))
			{
			}
		}
	}	
}
