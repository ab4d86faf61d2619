using UnityEngine;

/// <summary>
/// The passive skills panel's pioneer pages: one pioneer class shown at a time, from the equipped one when the panel opens.
/// </summary>
public class PassiveSkillsPanelHandler : MonoBehaviour{

	public EPlayerClassType ShownPioneer{ get; private set; }

	void OnEnable(){
		ShownPioneer=(EPlayerClassType)GameData.Instance.GetPioneerClassEquipped();
	}

	public void NextPioneer(){
		ShowPioneer((int)ShownPioneer+1);
	}

	public void PreviousPioneer(){
		ShowPioneer((int)ShownPioneer-1);
	}

	// Past the last class the pages go round to the first, and back from the first to the last.
	void ShowPioneer(int index){
		int count=GameData.Instance.getSkills().PlayerClassSkills.Count;
		ShownPioneer=(EPlayerClassType)((index+count)%count);
	}
}
