/*
 * Plays the intro sequence: a typewriter shows up to four localized intro texts, and each finished
 * text is cloned, drifted upward and faded while the next one types. An animation event starts the
 * ship orbiting the planet. Timed coroutines then spawn a beacon that travels to the planet and
 * set off a fade to black that loads the first level. A second tap on the skip prompt jumps
 * straight to that fade. The flags set by the coroutines are read every frame in Update, which
 * does all per-frame movement and fading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IntroShipController : MonoBehaviour
{
    //Intro ship controller. Activates rotation around planet.

    public GameObject ParentObj;
    public Vector3 speed = new Vector3(0f, 40, 0f);
    public GameObject beaconEffect;
    public float beaconDelay = 1f;
    public float beaconSpeed = 10f;
    public float EndIntroDelay = 0.5f;
    public GameObject Fader;
    public Typewriter introTypewriter;

    bool Rotate;
    bool BeaconEffect;
    GameObject beacon;
    bool fadeToBlack;
    bool transitionStarted;
    float fade;

    /// <summary>
    /// Index of the text being typed, 1 to 4, used to build the localization key; for example, 2
    /// gives "INTRO_TEXT_2".
    /// </summary>
    int currentIntText = 1;
    public System.Collections.Generic.List<GameObject> AllIntroTexts;

    /// <summary>
    /// Minimum gap in seconds between the tap that shows the skip prompt and the tap that actually
    /// skips.
    /// </summary>
    private const float SKIP_INTRO_THRESHOLD = 0.5f;

    void Start()
    {
        skipIntroText.gameObject.SetActive(false);
        // Shared tween settings (linear, alpha 0, 0.3 seconds), used to fade the skip prompt in
        // with ColorFrom and out with ColorTo.
        _introArgs = new Hashtable(); _introArgs.Add("easeType", iTween.EaseType.linear); _introArgs.Add("a", 0); _introArgs.Add("time", 0.3f);

        introTypewriter.setText(Localizer.Instance.getLocalizedText("INTRO_TEXT_" + currentIntText.ToString()));
        introTypewriter.onCompletionEnded = () =>
        {
            IntroTextCompleted();
        };
    }

    void MoveAllClonedTexts()
    {
        for (int i = 0; i < AllIntroTexts.Count; i++)
        {
            iTween.MoveTo(AllIntroTexts[i], AllIntroTexts[i].transform.position + Vector3.up * 75f, 5.0f);
        }
    }

    bool TextCloned = false;

    void IntroTextCompleted()
    {
        // The guard makes a repeated completion callback for the same text do nothing until
        // setNextText clears it.
        if (!TextCloned)
        {
            if (currentIntText < 4)
            {
                // The copy is instantiated in world space so it stays where the text sits, which
                // lets the live typewriter be emptied and reused for the next text.
                GameObject textClone = Instantiate(introTypewriter.gameObject, introTypewriter.gameObject.transform.parent, true);
                textClone.GetComponent<Typewriter>().enabled = false;
                AllIntroTexts.Add(textClone);
                introTypewriter.setText(string.Empty);
                iTween.FadeTo(textClone, 0, 6.25f);
                MoveAllClonedTexts();
                Invoke("setNextText", 2.2f);
            }
            else
            {
                // The fourth text is not cloned; the live text itself fades out.
                iTween.FadeTo(introTypewriter.gameObject, 0, 6.25f);
            }

            TextCloned = true;
        }
    }


    void setNextText()
    {
        currentIntText++;
        if (currentIntText <= 4)
        {
            introTypewriter.setText(Localizer.Instance.getLocalizedText("INTRO_TEXT_" + currentIntText.ToString()));
            TextCloned = false;
        }
    }

    void ActivateRotation()//executes as an animation event
    {
        // The Animator is turned off so it no longer drives the transform that Update rotates.
        this.GetComponent<Animator>().enabled = false;
        Rotate = true;
        StartCoroutine("DeployBeacon", beaconDelay);
    }

    IEnumerator DeployBeacon(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        beacon = Instantiate(beaconEffect, transform.position, Quaternion.identity) as GameObject;

        BeaconEffect = true;

        StartCoroutine("EndIntro", EndIntroDelay);
    }

    IEnumerator EndIntro(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        fadeToBlack = true;
    }

    public Text skipIntroText;
    private float _skipIntroStamp;
    private Hashtable _introArgs;

    
    public void skipIntro()
    {
        skipIntroText.gameObject.SetActive(true);
        if (_skipIntroStamp <= 0f)
        {
            _skipIntroStamp = Time.time;
            skipIntroText.color = Color.white;
            // ColorFrom animates from alpha 0 to the white just set, fading the prompt in.
            iTween.ColorFrom(skipIntroText.gameObject, _introArgs);
            StartCoroutine(hideIntroTap());
        }

        // A later tap skips only if it comes more than 0.5 s after the first one and before
        // hideIntroTap resets the stamp; with a first tap at 10.0, a tap at 10.3 does nothing and
        // a tap at 10.8 skips.
        if (_skipIntroStamp > 0f && (Time.time - _skipIntroStamp) > SKIP_INTRO_THRESHOLD)
        {
            SWRVE.SendEvent("menu.skipScreen");
            SWRVE.SendUserAttributes();

            skipIntroText.gameObject.SetActive(false);
            // Skipping and the beacon's own EndIntro both just set fadeToBlack; transitionStarted
            // keeps the level start to a single call.
            StartCoroutine(EndIntro(0f));
        }
    }

    private IEnumerator hideIntroTap()
    {
        yield return CoroutineUtils.Realtime.WaitFor3000Ms;
        // A negative stamp lets the next tap show the prompt again.
        _skipIntroStamp = -1f;
        iTween.ColorTo(skipIntroText.gameObject, _introArgs);
    }

    void Update()
    {
        if (Rotate)
        {
            // The angle step is fixed at -2 degrees per second, so speed only gives the direction
            // of the axis.
            transform.RotateAround(ParentObj.transform.position, speed, -2.0f * Time.deltaTime);
        }

        if (BeaconEffect)
        {
            beacon.transform.position = Vector3.MoveTowards(beacon.transform.position, ParentObj.transform.position, beaconSpeed * Time.deltaTime);
        }

        if (fadeToBlack)
        {
            // Alpha rises by elapsed time, so the screen is fully black after about one second.
            fade += Time.deltaTime;
            Fader.GetComponent<Image>().color = new Vector4(0f, 0f, 0f, fade);

            if (!transitionStarted)
            {
                StartCoroutine(StartFirstLevel());
                transitionStarted = true;
            }
        }
    }

    private IEnumerator StartFirstLevel()
    {
        yield return CoroutineUtils.General.WaitFor2000Ms;
        SWRVE.SendEvent("tutorial.startTutorial");
        SWRVE.SendUserAttributes();
        GameData.Instance.startFirstLevel();
    }
}
