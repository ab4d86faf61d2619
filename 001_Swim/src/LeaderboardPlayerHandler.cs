/*
 * Fills one leaderboard row's UI from a LeaderboardPlayer: name, formatted time, rank, up/down
 * arrow and a local-player background colour. SetPlayer does the full fill, while ChangeRank and
 * ChangeRankAnim later replace only the rank text, the latter with a punch-scale effect. When
 * textsBoxes is assigned, the rank circle is resized to fit the rank text and the text boxes are
 * moved to start at its right edge.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerHandler : MonoBehaviour {
    public Text Name;
    public Text Time;
    public Text Rank;
    public GameObject DecreaseIcon;
    public GameObject IncreaseIcon;
    public Image Background;
    public Color localUserColor;
    public Image emblemImage;
    public GameObject clock;

    public RectTransform circle;
    public RectTransform textsBoxes;
    int padding = 10;

    public void SetPlayer(LeaderboardPlayer player) {
        Name.text = player.name;
        setTimeTextWithFormat(player);
        Rank.text = player.localPosition.ToString();
        DecreaseIcon.SetActive(player.status == LeaderboardStatus.Decrease);
        IncreaseIcon.SetActive(player.status == LeaderboardStatus.Increase );
        // The background colour is only set for the local player; for other players it is left
        // unchanged.
        if (player.isLocalPlayer) {
            Background.color = localUserColor;
        }
        setGlobalPlayingPLayer();

        if (player.isNotTime && clock) {
            clock.SetActive(false);
        }
    }

    public void SetEmblemImage(Sprite emblemSprite) {
        emblemImage.sprite = emblemSprite;
        emblemImage.gameObject.SetActive(emblemSprite != null);
    }

    private void setTimeTextWithFormat(LeaderboardPlayer player) {
        // A value that is not a time is shown as the plain TotalSeconds number, with no minutes or
        // padding.
        if (player.isNotTime) {
            Time.text = player.time.TotalSeconds.ToString();
            return;
        }
        // Seconds plus fractional milliseconds, formatted with the invariant culture so the
        // decimal separator is always a dot; e.g. 83.456 s gives minutes 01 and "23.46", shown as
        // "01:23.46".
        var milisecond = (player.time.Seconds + player.time.Milliseconds / (1000f)).ToString("00.00", System.Globalization.CultureInfo.InvariantCulture);
        Time.text = $"{(int)player.time.TotalMinutes:00}:{milisecond}"; 
    }

    public void ChangeRank(int rank) {
        Rank.text = rank.ToString();
    }

    public void ChangeRankAnim(int rank) {
        iTween.PunchScale(Rank.gameObject, iTween.Hash("amount", new Vector3(1.5f, 1.5f, 1f), "time", 1f));
        Rank.text = rank.ToString();
    }

    private void setGlobalPlayingPLayer() {
        if (textsBoxes) {
            // Width is the rank text width plus 10 on each side, never below 70; e.g. a preferred
            // width of 30 gives 50, raised to 70.
            circle.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Clamp(Rank.preferredWidth + 2 * padding, 70, Rank.preferredWidth + 2 * padding));
            textsBoxes.anchoredPosition = new Vector2(circle.anchoredPosition.x + circle.sizeDelta.x, textsBoxes.anchoredPosition.y);
        }
    }
}
