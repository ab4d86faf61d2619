/*
 * Shows one kill-feed entry: names, team-colored text and a skill icon or fallback sprite. The
 * entry stays fully visible for showTime seconds, then fades over fadeTime before it hides and
 * returns itself to the owning show handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventPlayerKillTileHandler : MonoBehaviour {

    public Text attackerText;
    public Text targetText;
    public CanvasGroup canvasGroup;
    public Color[] teamColors;

    public Image killSourceImage;
    public Sprite noWeaponSourceSprite;

    public LiveEventPlayerKillShowHandler liveEventPlayerKillShowHandler;

    private float currentTime;
    public float showTime = 3;
    public float fadeTime = 1;

    public void ShowKill(LiveEventPlayerKillShowHandler.PlayerKilledShow inData) {
        attackerText.text = inData.attacker;
        targetText.text = inData.target;

        if (inData.attackerTeamID >= 0) {
            // Team 0 uses teamColors[0] and any higher ID uses teamColors[1]; for example, ID 3
            // gives the second color.
            attackerText.color = teamColors[(inData.attackerTeamID == 0 ? 0 : 1)];
        }

        if (inData.targetTeamID >= 0) {
            targetText.color = teamColors[(inData.targetTeamID == 0 ? 0 : 1)];
        }

        bool foundSprite = false;
        // The icon is looked up by using attackSource as a skill key; an empty or unknown key
        // falls through to noWeaponSourceSprite.
        if (inData.attackSource != string.Empty && GameData.Instance.getSkills().SkillsDictionary.ContainsKey(inData.attackSource)) {
            var currentSkill = GameData.Instance.getSkills().SkillsDictionary[inData.attackSource];
            killSourceImage.sprite = currentSkill.Icon;
            foundSprite = true;
        }

        if (!foundSprite) {
            killSourceImage.sprite = noWeaponSourceSprite;
        }
        gameObject.SetActive(true);
        StartCoroutine(ShowRutine());
    }

    private IEnumerator ShowRutine() {
        canvasGroup.alpha = 1;
        yield return new WaitForSeconds(showTime);
        while (canvasGroup.alpha > 0) {
            // With fadeTime 1, alpha drops by deltaTime each frame and reaches zero after about
            // one second.
            canvasGroup.alpha -= Time.deltaTime / fadeTime;
            yield return null;
        }

        // The tile moves after its sibling tiles before it is hidden, so when reused it is ordered
        // below the entries still showing.
        this.transform.SetSiblingIndex(this.transform.parent.childCount - 1);
        gameObject.SetActive(false);
        // This call must follow SetActive(false), because EndShowing may reuse this same tile,
        // reactivating it and starting a new routine.
        liveEventPlayerKillShowHandler.EndShowing(this);
    }
}
