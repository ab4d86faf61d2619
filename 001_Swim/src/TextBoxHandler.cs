/*
 * Slides a text box in from the left and back out with iTween. Start parks the box one width
 * off-screen to the left, builds the move-in and move-out argument tables, and hides both the box
 * and the confirm button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextBoxHandler : MonoBehaviour
{
	public GameObject textBoxObj;
	public Button confirmButton;
	public Text textBoxText;

	Hashtable _tipMoveInArgs = new Hashtable();
	Hashtable _tipMoveOutArgs = new Hashtable();

	private void Start ()
	{
		RectTransform tipRt = textBoxObj.GetComponent<RectTransform> ();
		Vector2 tempPos = tipRt.anchoredPosition;
		// A negative x of the rect width puts the box fully left of its anchor: width 400 gives x
		// = -400.
		tempPos.x = -textBoxObj.GetComponent<RectTransform> ().rect.width;
		tipRt.anchoredPosition = tempPos;
		
		_tipMoveInArgs.Add ("easeType", iTween.EaseType.easeOutSine);
		_tipMoveInArgs.Add ("x", 0);
		_tipMoveInArgs.Add ("time", 0.3f);
		_tipMoveInArgs.Add ("isrect", true);
		_tipMoveInArgs.Add ("movetopath", false);
		
		_tipMoveOutArgs.Add ("easeType", iTween.EaseType.easeInSine);
		// The width is read once here, so a later resize won't change the out position.
		_tipMoveOutArgs.Add ("x", -textBoxObj.GetComponent<RectTransform> ().rect.width);
		_tipMoveOutArgs.Add ("time", 0.3f);
		_tipMoveOutArgs.Add ("isrect", true);
		_tipMoveOutArgs.Add ("movetopath", false);
		
		textBoxObj.SetActive (false);
		confirmButton.gameObject.SetActive (false);
	}

	private IEnumerator displayTextDelayed (string text)
	{
		// Waits in unscaled time, then localizes the key, activates the box and slides it to x = 0
		// over 0.3 s.
		yield return CoroutineUtils.Realtime.WaitFor500Ms;
		
		textBoxText.text = Localizer.Instance.getLocalizedText (text);
		textBoxObj.SetActive (true);
		iTween.MoveTo (textBoxObj, _tipMoveInArgs);
	}

	public void dismissText ()
	{
		// The box stays active after sliding out, and the confirm button is left unchanged.
		iTween.MoveTo (textBoxObj, _tipMoveOutArgs);
	}

	private void Update ()
	{
	}
}
