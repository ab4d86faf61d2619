/*
 * Runs a settings screen that slides buttonBase in from the left and fades colours in, with sound
 * and music toggles stored through GameData. init captures the original colours and builds the
 * tween tables only once, because openSettings may run before Start. _isOpen tracks the logical
 * state. Closing waits the tween time in real time before it deactivates the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreenHandler : MonoBehaviour
{
    private const string FACEBOOK_ADDRESS = "http://www.facebook.com";
    private const string TWITTER_ADDRESS = "http://www.twitter.com";

    public Image soundDisabledImage;
	public Image musicDisabledImage;

	public Image soundButtonBg;
	public Image musicButtonBg;

	public Image dimmerImage;

	public Color disabledColor;
	
	private bool _initDone;
	
	private Color _soundBgColor;
	private Color _musicBgColor;
	private Color _dimmerColor;

	private Hashtable _colorArgs;
	private Hashtable _hideArgs;

	private bool _isOpen;
    public GameObject buttonBase;

    public Text syncStateText;

    /// <summary>
    /// A screen that starts active without openSettings having been called hides itself here.
    /// </summary>
    void Start()
	{
		init();
		if(!_isOpen)
		{
			gameObject.SetActive(false);
		}
	}

    void init()
	{
		if(!_initDone)
		{
			_initDone = true;

			_soundBgColor = soundButtonBg.color;
			_musicBgColor = musicButtonBg.color;
			_dimmerColor = dimmerImage.color;

			// The same table serves both ways: ColorFrom fades in from clear on open, and ColorTo
			// fades out to clear on close.
			_colorArgs = new Hashtable 
			{
				{"easeType", iTween.EaseType.easeOutSine},
				{"color", Color.clear},
				{"time", 0.3f},
				{"isrect", true},
				{"movetopath", false}, 
				{"ignoretimescale", true},
				{"includechildren", false}
			};

			// Used with MoveFrom to slide in from x −250 and with MoveTo to slide out to it.
			_hideArgs = new Hashtable 
			{
                {"easeType", iTween.EaseType.easeOutSine},
                {"x", -250},
				{"time", 0.3f},
				{"isrect", true},
				{"movetopath", false}, 
				{"ignoretimescale", true}
			};
		}
	}

	public void openSettings()
	{
		// The screen must also be inactive, so openSettings is ignored until a close has finished
		// and hideOnComplete has deactivated it.
		if(!_isOpen && !gameObject.activeSelf)
		{
			_isOpen = true;
			init();
			gameObject.SetActive(true);
			setButtonImageStates();

			dimmerImage.color = _dimmerColor;

            RectTransform bh = buttonBase.GetComponent<RectTransform>();
            // Sets the buttons' anchored x to half their width before MoveFrom slides them in from
            // −250.
            bh.anchoredPosition = new Vector2(bh.rect.width / 2f, bh.anchoredPosition.y);

            iTween.ColorFrom(gameObject, _colorArgs);
			iTween.MoveFrom(buttonBase, _hideArgs);
		}
	}

	public void setButtonImageStates()
	{
		if(GameData.Instance.isSoundEnabled())
		{
			soundDisabledImage.gameObject.SetActive(false);
			soundButtonBg.color = _soundBgColor;
		}
		else
		{
			soundDisabledImage.gameObject.SetActive(true);
			soundButtonBg.color = disabledColor;
		}

		if(GameData.Instance.isMusicEnabled())
		{
			musicDisabledImage.gameObject.SetActive(false);
			musicButtonBg.color = _musicBgColor;
		}
		else
		{
			musicDisabledImage.gameObject.SetActive(true);
			musicButtonBg.color = disabledColor;
		}
	}

    public void openFacebook()
    {
        Application.OpenURL(FACEBOOK_ADDRESS);
    }

    public void openTwitter()
    {
        Application.OpenURL(TWITTER_ADDRESS);
    }

	public void closeSettings()
	{
		if(_isOpen)
		{
			_isOpen = false;
			iTween.ColorTo(gameObject, _colorArgs);
            iTween.MoveTo(buttonBase, _hideArgs);

            // The cast works because "time" is stored as a boxed float. WaitForSecondsRealtime
            // matches the tweens' ignoretimescale setting.
            StartCoroutine (hideOnComplete ((float)_hideArgs ["time"]));
		}
	}

	IEnumerator hideOnComplete( float delay )
	{
		yield return new WaitForSecondsRealtime(delay);
        gameObject.SetActive(false);
	}

	public void toggleSounds()
	{
		// Flips one setting and passes the other through unchanged, then refreshes the button
		// images.
		GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());
		setButtonImageStates();
	}

	public void toggleMusic()
	{
		GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());
		setButtonImageStates();
	}
}
