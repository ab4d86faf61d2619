/*
 * Counts live-event time in ticks of one hundredth of a second and shows it as text every frame.
 * Another component must call updateTimer to advance it. The tick count is kept only in encoded
 * form: it is decoded for every read and re-encoded after each increment. The object switches
 * itself off unless the session is a live event that is not versus.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventTimer : MonoBehaviour {

    public Text timerText;
    private HealthHandler _playerHealthHandler;

    private const int TIMER_UPDATE_RATE = 100;
    private float _timerUpdateTime;
    private uint _timerFrameCount;

    private void Awake()
    {
        _playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
        gameObject.SetActive(GameData.Instance.isLiveEventSession() && !GameData.Instance.isLiveEventVersus());
    }

    private void Start()
    {
        initializeTimer();
    }

    void Update()
    {
        timerText.text = getTimeString();
    }

    private uint encodeCounter(uint x)
    {
        // decodeCounter reverses this for every value, so a decode followed by an encode gives
        // back the stored value.
        return x ^ 0xDEADC0DE ^ ((x ^ 0xC0DE) & 0xFFFF) << 0x10;
    }

    private uint decodeCounter(uint x)
    {
        return x ^ (x & 0xFFFF) << 0x10 ^ 0xDEADC0DE;
    }

    private void initializeTimer()
    {
        _timerUpdateTime = 0.0f;
        _timerFrameCount = encodeCounter(0);
    }

    public void updateTimer()
    {
        _timerUpdateTime += Time.deltaTime;
        // Turns elapsed frame time into whole ticks and carries the remainder: a 0.025 s frame
        // adds 2 ticks and leaves 0.005 s.
        while (_timerUpdateTime >= 1.0f / TIMER_UPDATE_RATE)
        {
            _timerUpdateTime -= 1.0f / TIMER_UPDATE_RATE;
            _timerFrameCount = encodeCounter(decodeCounter(_timerFrameCount) + 1);
        }
    }

    public float getTime()
    {
        return decodeCounter(_timerFrameCount) / (float)TIMER_UPDATE_RATE;
    }

    public string getTimeString(float time)
    {
        // Works in hundredths: 3725.5 s gives 372550, which splits into 1 hour, 2 minutes, 5
        // seconds and 50 and prints "1:02:05.50". Without hours the format is "mm:ss.hh".
        int hu = (int)(time * 100.0f);
        int ho = (hu / 360000); hu %= 360000;
        int mi = (hu / 6000); hu %= 6000;
        int se = (hu / 100); hu %= 100;

        if(ho > 0)
        {
            return string.Format("{0}:{1:00}:{2:00}.{3:00}", ho, mi, se, hu);
        }

        return string.Format("{0:00}:{1:00}.{2:00}", mi, se, hu);
    }

    public string getTimeString()
    {
        return getTimeString(getTime());
    }
}
