/*
 * Runs an optional intro cutscene. Awake loads the first prefab in cutscenesPath under this object
 * and marks it playing on session level 2, when the daily rewards tutorial is incomplete or
 * GameData asks for a cutscene. Start then hides objectsToHide, saving their active states, and
 * shows the panel and stripe bars. startGame undoes this once, and camera calls are forwarded to
 * cameraScript.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutsceneController : MonoBehaviour {
	public string[] cutscenesPath;
	public CameraFollow cameraScript;
	public GameObject cutscenePanel;
	public Text debugTimeText;
	public GameObject topStripe, bottomStripe;
	public GameObject[] objectsToHide;
	public GameObject playerBeacon;

	Vector3 originalPos;

	private bool _cutscenePlaying = false;
	private static CutsceneController _instance;
	/// <summary>
	/// Found by a scene search on first access; it stays null if no such component exists.
	/// </summary>
	public static CutsceneController Instance {
		get{
			if (_instance == null) {
				_instance = FindObjectOfType<CutsceneController>();
			}
			return _instance;
		}
	}

	private bool[] _objectsToHideActiveState; //Vetor de booleanos para salvar o estado dos objetos a serem escondidos.
	GameObject cutscene;

	void Awake(){
		// The cutscene plays on session level 2 when the daily rewards tutorial is incomplete,
		// even if no cutscene is flagged, when cutscenesPath holds one.
		if ( (GameData.Instance.getSessionLevel () == 2 && GameData.Instance.tutorialDailyRewardsCompleted == false && cutscenesPath.Length > 0)
			|| (GameData.Instance.shouldShowCutscene () && GameData.Instance.getSessionLevel () == 2 && cutscenesPath.Length > 0))
		{

			cutscene = Instantiate(Resources.Load (cutscenesPath[0]), Vector3.zero, Quaternion.Euler(Vector3.zero), transform) as GameObject;
			cutscene.SetActive(true);
			initCutscene ();
		}
	}

	// Use this for initialization
	void Start () {
		if(_cutscenePlaying)
		{
			//Salvando o status inicial dos objetos e depois, desativando-os.
			_objectsToHideActiveState = new bool[objectsToHide.Length];
			for(int i=0; i<objectsToHide.Length; i++){
				_objectsToHideActiveState[i]=objectsToHide[i].activeSelf;
				objectsToHide[i].SetActive(false);
			}
			cutscenePanel.SetActive(true);
			showStripeBars(true);
		}
	}

	private void showStripeBarsTween(float t){
		topStripe.SetActive(t>0.0f);
		// t runs from 0 to 1. At t=0 the top stripe sits at y=45 and is transparent; at t=1 it is
		// at y=-45 and opaque. The bottom stripe mirrors this, going from -45 to 45.
		topStripe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 90.0f*(1.0f-t) - 45.0f);
		topStripe.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, t);
		bottomStripe.SetActive(t>0.0f);
		bottomStripe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -90.0f*(1.0f-t) + 45.0f);
		bottomStripe.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, t);
	}
	public void showStripeBars(bool skipShowingTransition = false){
		// Stopping this object's running tweens first keeps a show and a hide from both driving
		// the stripes at once.
		iTween.Stop(gameObject);

		iTween.ValueTo(
			gameObject, 
			iTween.Hash("from", skipShowingTransition?1.0f:0.0f, "to", 1.0f, "time", 0.5f, "onupdate", "showStripeBarsTween")
		);
	}
	public void hideStripeBars(bool skipHidingTransition = false){
		iTween.Stop(gameObject);
		iTween.ValueTo(
			gameObject, 
			iTween.Hash("from", skipHidingTransition?0.0f:1.0f, "to", 0.0f, "time", 0.5f, "onupdate", "showStripeBarsTween")
		);
	}
	public void initCutscene(){
		_cutscenePlaying = true;
	}

	public bool isCutScenPlaying(){
		return _cutscenePlaying;
	}
	public void startGame(){
		// Returns early unless a cutscene is playing, so objects are restored only once, using the
		// states Start saved.
		if(!_cutscenePlaying){
			return;
		}
		_cutscenePlaying = false;
		playerBeacon.SetActive(true);
		hideStripeBars(false);
		//Reativando os objetos previamente escondidos
		for(int i=0; i<objectsToHide.Length; i++){
			objectsToHide[i].SetActive(_objectsToHideActiveState[i]);
		}
	}
	public void setCameraTarget(Vector3 position){
		cameraScript.setLookAtPosition(position);
	}
	public void setCameraZoom(float zoom){
		cameraScript.setCameraZoom(zoom);
	}
}
