using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The trophy room's tile of one trophy: its icon, the player's progress toward its target, and
/// the claim button of a completed trophy whose reward was not claimed yet. Tiles are pooled by the
/// room (TrophyRoomPanelHandler) and placed over their TrophyTileContainer.
/// </summary>
public class TrophyTileHandler : MonoBehaviour
{
    public Image IconImage;
    public Text ProgressText;
    public Image ProgressFillImage;
    public Button ClaimButton;
    public GameObject ClaimedObject;

    // The room whose pool the tile belongs to; set by the room.
    [HideInInspector]
    public TrophyRoomPanelHandler TrophyRoomPanelHandler;

    private Trophy trophy;

    private void Awake()
    {
        ClaimButton.onClick.AddListener(ClaimClicked);
    }

    public void SetTrophy(Trophy trophy)
    {
        this.trophy = trophy;
    }

    public void SetLocalPosition(Vector2 localPosition)
    {
        transform.localPosition = localPosition;
    }

    public void Refresh()
    {
        int progress = GameData.Instance.GetTrophyProgress(trophy);
        bool claimed = TrophyRoomPanelHandler.IsTrophyClaimed(trophy);

        IconImage.sprite = trophy.Icon;
        ProgressText.text = progress + "/" + trophy.TargetValueProgress;
        ProgressFillImage.fillAmount = Mathf.Clamp01((float)progress / trophy.TargetValueProgress);
        ClaimButton.gameObject.SetActive(progress >= trophy.TargetValueProgress && !claimed);
        ClaimedObject.SetActive(claimed);
    }

    /// <summary>
    /// The claim button.
    /// </summary>
    public void ClaimClicked()
    {
        TrophyRoomPanelHandler.ClaimTrophy(trophy);
    }
}
