/*
 * Shows the reward panel for a claimed trophy. Callers queue skill cards, coins and gems, then
 * Show fills pooled card views and starts a timed reveal. Skill tokens go to GameData as soon as
 * AddSkillCard runs; coins and gems go only when the continue button is clicked. ShowAllElements
 * animates the header, then reveals each card one after another, each with a particle effect and
 * rarity sounds, and finally shows the continue button. Disabling the panel destroys spawned
 * effects, clears queued skills and hides the card views, so AddSkillCard calls must come before
 * Show on each opening.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CardsGivingPanelHandler : MonoBehaviour {
    public GridLayoutGroup TokensGridLayoutGroup;
    public GameObject CurrencyObject;
    public Text CurrencyText;
    public GameObject ContinueButton;
    public GameObject CardsGrid;
    public GameObject SkillCardPrefab;
    public GameObject BonusGemsParent;
    public Text BonusGemsAmountText;
    public Text RewardInformation;
    public Image TrophyEmblem;
    public Image TrophyIcon;
    public Text HeaderUpText;
    public GameObject headerFlag;

    /// <summary>
    /// Pool of seven card views created once; view i shows the i-th entry of SkillsToGive in
    /// enumeration order.
    /// </summary>
    private List<SkillCardHandler> SkillCardHandlers;
    /// <summary>
    /// Snapshot of SkillsToGive.Count taken in Show; it sizes the staggered reveal and the
    /// continue-button delay.
    /// </summary>
    private int displayedCardsAmount;
    private int CoinsAmount;
    private int GemsAmount;
    private Vector3 initialInfoPosition;
    private AudioSource TokensAudioSource;

    public float animationDelay = 0.4f;

    /// <summary>
    /// Skills queued for the current opening with their accumulated amounts, capped at seven
    /// distinct keys to match the card pool, and cleared in OnDisable.
    /// </summary>
    private Dictionary<Skill, int> SkillsToGive = new Dictionary<Skill, int>();

    /// <summary>
    /// Every particle effect spawned by a reveal, so OnDisable can destroy them.
    /// </summary>
    private List<GameObject> cardEffects = new List<GameObject>();

    protected virtual void Awake() {
        SkillCardHandlers = new List<SkillCardHandler>();
        for (int i = 0; i < 7; i++) {
            GameObject newItem = Instantiate(SkillCardPrefab, CardsGrid.transform, false);
            SkillCardHandlers.Add(newItem.GetComponent<SkillCardHandler>());
            SkillCardHandlers[i].gameObject.SetActive(false);
        }

        // Keeping the coin tile as the grid's last child places it after all card tiles in the
        // layout.
        CurrencyObject.transform.SetAsLastSibling();
        // Records the flag's resting position, which ShowAllElements later tweens the flag back
        // to.
        initialInfoPosition = headerFlag.transform.localPosition;
    }

    protected virtual void OnEnable() {
        GameData.Instance.disableAndroidBackButton();
    }

    public void OnDisable() {
        GameData.Instance.setAndroidBackButtonAction(null);
        DestroyUnusedCardEffects();
        SkillsToGive.Clear();

        for (int i = 0; i < SkillCardHandlers.Count; i++) {
            SkillCardHandlers[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A new skill is accepted only while fewer than seven are queued; otherwise the call does
    /// nothing and no tokens are credited. A repeated skill always adds to its entry. For example,
    /// adding A with 3 and then A with 2 gives one card showing 5 and credits 5 tokens.
    /// </summary>
    public void AddSkillCard(Skill SkillToGive, int Amount) {
        if (!SkillsToGive.ContainsKey(SkillToGive)) {
            if (SkillsToGive.Count < 7) {
                SkillsToGive.Add(SkillToGive, Amount);
                GameData.Instance.addTokens(SkillToGive.Id, Amount);
            }
        } else {
            SkillsToGive[SkillToGive] += Amount;
            GameData.Instance.addTokens(SkillToGive.Id, Amount);
        }

    }

    /// <summary>
    /// Replaces any earlier value rather than adding to it; the coins are credited only in
    /// OnContinue.
    /// </summary>
    public void AddCoins(int coinsAmount) {
        CoinsAmount = coinsAmount;
    }

    public void AddGems(int gemsAmount) {
        GemsAmount = gemsAmount;
    }

    /// <summary>
    /// Must run after the Add calls. The grid layout is enabled here so it can position the active
    /// cells, and it is turned off later in ShowAllElements.
    /// </summary>
    public void Show(Trophy trophyClaimed) {
        gameObject.SetActive(true);
        TokensGridLayoutGroup.enabled = true;
        ContinueButton.SetActive(false);
        displayedCardsAmount = SkillsToGive.Count;
        CurrencyObject.SetActive(false);
        BonusGemsParent.SetActive(false);

        TrophyEmblem.sprite = trophyClaimed.Tier.ClaimedEmblemSprite;
        TrophyIcon.sprite = trophyClaimed.Icon;

        // Builds the localization key from the tier's name id and passes the tier's text color as
        // an RGBA hex string for the first format argument.
        string NameID = $"{trophyClaimed.Tier.NameId}_TIER_REWARD";
        RewardInformation.text = string.Format(Localizer.text(NameID),
            ColorUtility.ToHtmlStringRGBA(trophyClaimed.Tier.TextColor));

        TokensGridLayoutGroup.constraintCount = 4;

        // Scaling to zero hides each card until delayedAppearAnimation tweens it back to full
        // size.
        for (int i = 0; i < displayedCardsAmount; i++) {
            SkillCardHandlers[i].gameObject.transform.localScale = Vector3.zero;
        }

        int index = 0;
        foreach( KeyValuePair<Skill, int> entry in SkillsToGive ) {
            SkillCardHandlers[index].SetMultipleAmount(entry.Value);
            SkillCardHandlers[index].setSkill(entry.Key);
            SkillCardHandlers[index].Refresh();
            SkillCardHandlers[index].gameObject.SetActive(true);
            index++;
        }

        if (CoinsAmount > 0) {
            CurrencyObject.SetActive(true);
            // The coin tile is active but shrunk to zero, so it still takes its layout cell and is
            // revealed after the cards.
            CurrencyObject.transform.localScale = Vector3.zero;
        }

        GameData.Instance.SendSkillStatusEvent();
        StartCoroutine(ShowAllElements());
    }

    IEnumerator ShowAllElements() {
        HeaderUpText.gameObject.SetActive(false);
        iTween.Stop(gameObject);
        // Calls updateFadeColor by name each update, with a value rising from 0 to 0.75 over 0.75
        // seconds.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 0.75f, "time", 0.75f, "onupdate", "updateFadeColor"));
        AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_SHOW);
        HeaderUpText.gameObject.SetActive(true);
        yield return CoroutineUtils.General.WaitFor700Ms;

        AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_STAR_2);
        iTween.ScaleFrom(HeaderUpText.gameObject, iTween.Hash("easeType", iTween.EaseType.spring, "scale", new Vector3(2.5f, 2.5f, 2.5f), "time", 0.45f, "islocal", true));
        yield return CoroutineUtils.General.WaitFor500Ms;

        iTween.MoveTo(headerFlag.gameObject, iTween.Hash("position", initialInfoPosition, "easetype", iTween.EaseType.easeOutCubic, "time", 0.75f, "islocal", true));

        yield return CoroutineUtils.General.WaitFor500Ms;

        // Waiting for the end of the frame lets the layout place the cells before it is disabled.
        // The positions read in delayedAppearAnimation are therefore the laid-out ones, and the
        // layout no longer overrides the move tweens.
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        TokensGridLayoutGroup.enabled = false;

        for (int i = 0; i < displayedCardsAmount; i++) {
            StartCoroutine(delayedAppearAnimation(SkillCardHandlers[i].gameObject, i, i * animationDelay));
        }

        if (CoinsAmount > 0) {
            // Giving the coin tile index displayedCardsAmount sends it to the non-skill branch:
            // gold particles and the common sound. With 3 cards and a 0.4 delay, the cards start
            // at 0, 0.4 and 0.8 seconds and the coins at 1.2 seconds.
            StartCoroutine(delayedAppearAnimation(CurrencyObject, displayedCardsAmount, displayedCardsAmount * animationDelay));
            CurrencyText.text = "x " + CoinsAmount;
        }

        if (GemsAmount > 0) {
            BonusGemsParent.SetActive(true);
            BonusGemsAmountText.text = GemsAmount.ToString();
        }

        // With 3 cards this is 0.4 × 3 + 1 = 2.2 seconds after the reveals start.
        StartCoroutine(delayedContinueButtonShow((animationDelay * displayedCardsAmount) + 1.0f));
    }

    /// <summary>
    /// Each reveal scales the object up, spins it upright from a random tilt, and moves it into its
    /// cell from the parent's origin, then adds particles and sounds.
    /// </summary>
    IEnumerator delayedAppearAnimation(GameObject targetObject, int particlesIndex, float delay) {
        yield return new WaitForSeconds(delay);

        iTween.ScaleTo(targetObject.gameObject,
            iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutBack));
        // The integer Random.Range excludes its upper bound, so sign is -1 or +1 and the tilt is
        // 30 to 45 degrees either way.
        float sign = UnityEngine.Random.Range(0, 2) * 2 - 1;
        float rotationAngle = sign * (30f + UnityEngine.Random.Range(0f, 15f));
        targetObject.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotationAngle));
        iTween.RotateTo(targetObject.gameObject, iTween.Hash("rotation", new Vector3(0f, 0f, 0f),
            "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutBack));
        // Stores the laid-out position and snaps the object to the local origin, keeping its z, so
        // the tween flies it out to its cell.
        Vector3 targetPosition = targetObject.transform.localPosition;
        targetObject.transform.localPosition = new Vector3(0f, 0f, targetPosition.z);
        iTween.MoveTo(targetObject.gameObject, iTween.Hash("position", targetPosition,
            "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutBack));

        PriceListSpecs raritySpecs = null;

        GameObject cardEffect;

        // Indices below the skill count are cards. Their rarity specs come from the skill's
        // UpgradePrices, and the name of those specs picks the particle prefab.
        if ( particlesIndex < SkillsToGive.Count ) {
            raritySpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(SkillsToGive.ElementAt(particlesIndex).Key.UpgradePrices);

            cardEffect = Instantiate(Resources.Load($"Effects/Particles/CardOpeningParticles_{raritySpecs.name}")) as GameObject;
            cardEffects.Add(cardEffect);
        } else {
            cardEffect = Instantiate(Resources.Load("Effects/Particles/CardOpeningParticles_Gold")) as GameObject;
            cardEffects.Add(cardEffect);
        }

        cardEffect.transform.SetParent(targetObject.transform);
        cardEffect.transform.localPosition = new Vector3(0f, 0f, -15f);
        cardEffect.transform.localRotation = Quaternion.Euler(new Vector3(-90, 180, 0f));
        cardEffect.transform.localScale = new Vector3(5f, 5f, 5f);

        // Created on the first reveal and reused for all later reveal sounds.
        if (TokensAudioSource == null) {
            TokensAudioSource = gameObject.AddComponent<AudioSource>();
        }

        // With no rarity specs, as for the coin tile, the common reward sound is used.
        SoundIds soundId = raritySpecs == null ? SoundIds.SOUND_BOSS_REWARD_COMMON : raritySpecs.ShowSoundId;

        SoundSpecs SfxSpecs = ListConfig<SoundSpecs, SoundIds>.getSpecs(soundId);
        if (GameData.Instance.isSoundEnabled()) {
            TokensAudioSource.outputAudioMixerGroup = SfxSpecs.audioMixerGroup;
            TokensAudioSource.PlayOneShot(SfxSpecs.sounds[0]);
        }

        // Play additional sound if the rarity carries one
        if (GameData.Instance.isSoundEnabled() && raritySpecs != null && raritySpecs.AdditionalSoundId != SoundIds.SOUND_NONE) {
            SoundSpecs AdditionalSfxSpecs = ListConfig<SoundSpecs, SoundIds>.getSpecs(raritySpecs.AdditionalSoundId);
            TokensAudioSource.outputAudioMixerGroup = AdditionalSfxSpecs.audioMixerGroup;
            TokensAudioSource.PlayOneShot(AdditionalSfxSpecs.sounds[0]);
        }

        // Play the delayed sound
        if (GameData.Instance.isSoundEnabled() && raritySpecs != null && raritySpecs.AdditionalDelayedSoundId != SoundIds.SOUND_NONE &&
            raritySpecs.DelayOfTheSound > 0f) {
            StartCoroutine(DelayedSoundPlayRoutine(raritySpecs.AdditionalDelayedSoundId, raritySpecs.DelayOfTheSound));
        }
    }

    IEnumerator DelayedSoundPlayRoutine(SoundIds DelayedSoundToPlay, float Delay) {
        yield return new WaitForSeconds(Delay);
        AudioManager.Instance.playSound(DelayedSoundToPlay);
    }

    IEnumerator delayedContinueButtonShow(float delay) {
        yield return new WaitForSeconds(delay);
        ContinueButton.SetActive(true);
    }

    /// <summary>
    /// Clearing the back-button action before hiding matches what OnDisable also does.
    /// </summary>
    private void Close() {
        GameData.Instance.setAndroidBackButtonAction(null);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Rewards are credited before Close hides the panel; OnDisable then clears the queued skills.
    /// </summary>
    public void OnContinueClicked() {
        OnContinue();
        Close();
    }

    private void OnContinue() {
        if (CoinsAmount > 0) {
            GameData.Instance.addCoins(CoinsAmount, "TrophyReward", true);
        }

        if (GemsAmount > 0) {
            GameData.Instance.addGems(GemsAmount, "TrophyReward", true);
        }

        // Saves after crediting so the coins and gems persist; skill tokens were already added to
        // GameData in AddSkillCard.
        GameData.Instance.savePlayerData();
    }

    private void DestroyUnusedCardEffects() {
        for (int i = 0; i < cardEffects.Count; i++) {
            // Effects destroyed along with an earlier parent compare equal to null and are
            // skipped.
            if (cardEffects[i] != null) {
                Destroy(cardEffects[i]);
            }
        }
    }
}
