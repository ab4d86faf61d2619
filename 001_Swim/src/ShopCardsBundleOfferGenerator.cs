/*
 * Builds, prices, saves and restores a shop bundle of skill cards plus a bonus coin item, with
 * tuning values read from SWRVE platform resource attributes that fall back to built-in defaults.
 * GenerateCardsBundleOffer asks chooseOffer for a candidate from the passive, equipment and mixed
 * builders, keeping only skills whose offered card count fits their missing tokens. It then sums
 * card counts times per-rarity values to get the offer value, maps that to a size suffix, and
 * appends each count to the card string. SaveCardsBundleOffer stores the "id count" strings and
 * the offer name in GameData. LoadSavedCardsBundleOffer rebuilds items from them, and the saved
 * name stops the same bundle type from being chosen twice in a row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;

public class ShopCardsBundleOfferGenerator {
	private List<Skill> equipment;
	private List<Skill> weapons;
	private List<Skill> passiveSkills;

	/// <summary>
	/// Per rarity, the card count to offer, indexed by the skill's current level.
	/// </summary>
	private Dictionary<PriceListIds, List<int>> cardRaritiesAmounts;
	/// <summary>
	/// Offer value floors in cents; entry i lines up with suffix i in getOfferSuffix, so both lists
	/// must keep six entries in the same order.
	/// </summary>
	private List<int> offerValueThresholdsCents;
	private Dictionary<PriceListIds, int> cardRaritiesValuesCents;
	/// <summary>
	/// Bonus coins keyed by the size suffix that getOfferSuffix produces.
	/// </summary>
	private Dictionary<string, int> offersCoinsAmounts;

	/// <summary>
	/// Splits the skill catalogue into three lists by category, and loads tuning values before
	/// anything reads them. Token counts and prices depend on those values.
	/// </summary>
	public ShopCardsBundleOfferGenerator() {
		PioneerSkills pioneerSkills = GameData.Instance.getSkills();
		equipment = pioneerSkills.SkillsDictionary.Values.Where(x => x.Category == pioneerSkills.ActiveSkill).ToList();
		weapons = pioneerSkills.SkillsDictionary.Values.Where(x => x.Category == pioneerSkills.WeaponSkill).ToList();
		passiveSkills = pioneerSkills.SkillsDictionary.Values.Where(x => x.Category == pioneerSkills.PassiveSkill).ToList();

		UpdateVariables();

		ConsoleCommandManager.RegisterConsoleCommand("cardsOff", generateTestCardsOffers, "generates [X] test cards offers");
	}

	/// <summary>
	/// Public so tuning can be reloaded; each map and list is replaced as a whole rather than
	/// edited in place.
	/// </summary>
	public void UpdateVariables() {
		cardRaritiesAmounts = new Dictionary<PriceListIds, List<int>>() {
			{ PriceListIds.LIST_PRICE_COMMON, getCardsRaritiesAmounts("CommonCardsAmounts") },
			{ PriceListIds.LIST_PRICE_RARE, getCardsRaritiesAmounts("RareCardsAmounts") },
			{ PriceListIds.LIST_PRICE_EPIC, getCardsRaritiesAmounts("EpicCardsAmounts") },
			{ PriceListIds.LIST_PRICE_GALACTIC, getCardsRaritiesAmounts("GalacticCardsAmounts") },
		};
		offerValueThresholdsCents = new List<int>() {
			0,
			SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferM_Threshold", 100),
			SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferL_Threshold", 200),
			SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferXL_Threshold", 400),
			SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferXXL_Threshold", 800),
			SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferXXXL_Threshold", 1400),
		};
		cardRaritiesValuesCents = new Dictionary<PriceListIds, int>() {
			{ PriceListIds.LIST_PRICE_COMMON, SWRVE.GetPlatformSpecificResourceAttribute<int>("ItemsValues", "CommonCard", 1) },
			{ PriceListIds.LIST_PRICE_RARE, SWRVE.GetPlatformSpecificResourceAttribute<int>("ItemsValues", "RareCard", 3) },
			{ PriceListIds.LIST_PRICE_EPIC, SWRVE.GetPlatformSpecificResourceAttribute<int>("ItemsValues", "EpicCard", 10) },
			{ PriceListIds.LIST_PRICE_GALACTIC, SWRVE.GetPlatformSpecificResourceAttribute<int>("ItemsValues", "GalacticCard", 50) },
		};
		offersCoinsAmounts = new Dictionary<string, int>() {
			{ "spe_off_s", SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferS_CoinsAmount", 1000) },
			{ "spe_off_m", SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferM_CoinsAmount", 2000) },
			{ "spe_off_l", SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferL_CoinsAmount", 3000) },
			{ "spe_off_xl", SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferXL_CoinsAmount", 4000) },
			{ "spe_off_xxl", SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferXXL_CoinsAmount", 5000) },
			{ "spe_off_xxxl", SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopCardsBundles", "OfferXXXL_CoinsAmount", 6000) },
		};
	}

	/// <summary>
	/// Reads a comma-separated list such as the default "5,10,...,50", where entry i is the card
	/// count for level i. int.Parse throws if any entry is not an integer.
	/// </summary>
	private List<int> getCardsRaritiesAmounts(string parameterName) {
		string resourceText = SWRVE.GetPlatformSpecificResourceAttribute<string>("ShopCardsBundles", parameterName, "5,10,15,20,25,30,35,40,45,50");
		int[] amountsArray = { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
		amountsArray = System.Array.ConvertAll(resourceText.Split(','), int.Parse);
		return amountsArray.ToList<int>();
	}
 
	// returns ready to display offer
	public ShopOffer GenerateCardsBundleOffer() {
		ShopOffer offer = chooseOffer();
		StringBuilder sb = new StringBuilder();

		if (offer == null) {
			return null;
		}

		List<Skill> offerSkills = getSkillsFromOffer(offer);
		// Example with default tuning: a common skill at level 0 gives 5×1, a rare at level 1
		// gives 10×3 and an epic at level 0 gives 5×10, for a total of 85. That is below the 100
		// threshold, so the suffix is "spe_off_s".
		int offerValueCents = getOfferValue(offerSkills);
		string offerSuffix = getOfferSuffix(offerValueCents);

		// assign generated offer suffix to display with different id
		offer.TransactionIdSuffix = offerSuffix;

		// assign generated amounts to display with offer
		for(int i = 0; i < offer.ShopItems.Count; i++ ) {
			// The card string becomes "id count", while Name keeps the bare id;
			// LoadSavedCardsBundleOffer relies on this format, splitting on the first space.
			offer.ShopItems[i].SkillCards[0] += " " + getAmountOfSkillTokens(offerSkills[i]);
			offer.ShopItems[i].Name = offerSkills[i].Id;
		}

		// add bonus coins to offer
		ShopItem bonusCoinItem = ScriptableObject.CreateInstance<ShopItem>();
		// Suffixes missing from the map fall back to 1000 coins.
		bonusCoinItem.CoinsAmount = offersCoinsAmounts.ContainsKey( offer.TransactionIdSuffix ) ? offersCoinsAmounts[ offer.TransactionIdSuffix ] : 1000;
		offer.ShopItems.Add( bonusCoinItem );

		sb.AppendLine("---===CARDS OFFER===---");
		sb.AppendLine(offer.ShopItems[0].SkillCards[0]);
		sb.AppendLine(offer.ShopItems[1].SkillCards[0]);
		sb.AppendLine(offer.ShopItems[2].SkillCards[0]);
		sb.AppendLine("offer value: " + offerValueCents);
		sb.AppendLine("id: " + offer.TransactionIdSuffix);
		sb.AppendLine("---=================---");

		return offer;
	}

	/// <summary>
	/// Rebuilds exactly three card items from the saved strings, which already carry their counts,
	/// so nothing is recalculated. Only the bonus coins are re-read from the current tuning, via
	/// the saved suffix.
	/// </summary>
	public ShopOffer LoadSavedCardsBundleOffer() {
		ShopOffer offer = new ShopOffer();
		offer.TransactionIdSuffix = GameData.Instance.SavedCardsBundleOfferIdSuffix;
		offer.Name = GameData.Instance.SavedCardsBundleOfferName;

		offer.ShopItems = new List<ShopItem>();
		offer.ShopItems.Add(ScriptableObject.CreateInstance<ShopItem>());
		offer.ShopItems.Add(ScriptableObject.CreateInstance<ShopItem>());
		offer.ShopItems.Add(ScriptableObject.CreateInstance<ShopItem>());
		offer.ShopItems[0].SkillCards = new List<string> { GameData.Instance.SavedCardsBundleOfferCards[0] };
		offer.ShopItems[1].SkillCards = new List<string> { GameData.Instance.SavedCardsBundleOfferCards[1] };
		offer.ShopItems[2].SkillCards = new List<string> { GameData.Instance.SavedCardsBundleOfferCards[2] };
		offer.ShopItems[0].Name = GameData.Instance.SavedCardsBundleOfferCards[0].Split(' ')[0];
		offer.ShopItems[1].Name = GameData.Instance.SavedCardsBundleOfferCards[1].Split(' ')[0];
		offer.ShopItems[2].Name = GameData.Instance.SavedCardsBundleOfferCards[2].Split(' ')[0];
		ShopItem bonusCoinItem = ScriptableObject.CreateInstance<ShopItem>();
		bonusCoinItem.CoinsAmount = offersCoinsAmounts.ContainsKey( offer.TransactionIdSuffix ) ? offersCoinsAmounts[ offer.TransactionIdSuffix ] : 1000;
		offer.ShopItems.Add( bonusCoinItem );

		return offer;
	}

	/// <summary>
	/// Stores the first three card strings and records the name as the last shown bundle, which
	/// chooseOffer then skips next time. savePlayerData persists the change.
	/// </summary>
	public void SaveCardsBundleOffer(ShopOffer offerToSave) {
		GameData.Instance.SavedCardsBundleOfferIdSuffix = offerToSave.TransactionIdSuffix;
		GameData.Instance.SavedCardsBundleOfferName = offerToSave.Name;
		GameData.Instance.SavedCardsBundleOfferCards = new List<string> { offerToSave.ShopItems[0].SkillCards[0], offerToSave.ShopItems[1].SkillCards[0], offerToSave.ShopItems[2].SkillCards[0] };
		GameData.Instance.LastDisplayedCardsBundleOffer = offerToSave.Name;

		GameData.Instance.savePlayerData();
	}

	/// <summary>
	/// The dictionary indexer throws if a card id is not a key.
	/// </summary>
	private List<Skill> getSkillsFromOffer(ShopOffer shopOffer) {
		List<Skill> skills = new List<Skill>();
		PioneerSkills skillsMap = GameData.Instance.getSkills();

		for (int i = 0; i < shopOffer.ShopItems.Count; i++) {
			skills.Add(skillsMap.SkillsDictionary[shopOffer.ShopItems[i].SkillCards[0]]);
		}
		return skills;
	}

	/// <summary>
	/// Console command that writes the current tuning and generates offers. TryParse leaves 0 on
	/// bad input, so "abc" runs once and "5" runs five times, while a negative number runs no loop.
	/// </summary>
	private void generateTestCardsOffers(string args) {
		int amountToOfferGenerate = 1;
		int.TryParse(args, out amountToOfferGenerate);
		if(amountToOfferGenerate == 0) {
			amountToOfferGenerate = 1;
		}

		StringBuilder sb = new StringBuilder();
		foreach (var card in cardRaritiesAmounts) {
			sb.AppendLine("Cards amounts " + card.Key + " " + card.Value);
		}
		foreach (var card in cardRaritiesValuesCents) {
			sb.AppendLine("Cards values " + card.Key + " " + card.Value);
		}
		foreach (var oval in offerValueThresholdsCents) {
			sb.AppendLine("Offer thresholds " + oval);
		}

		for (int i = 0; i < amountToOfferGenerate; i++) {
			GenerateCardsBundleOffer();
		}
	}

	/// <summary>
	/// Scans the thresholds from the top and returns the first one that is not above the value.
	/// With the defaults, 250 stops at 200 and gives "spe_off_l", and 1400 or more gives
	/// "spe_off_xxxl". A value below every threshold, such as a negative one, falls through to
	/// "spe_off_s".
	/// </summary>
	private string getOfferSuffix(int offerValueCents) {
		List<string> suffixes = new List<string> { "spe_off_s", "spe_off_m", "spe_off_l", "spe_off_xl", "spe_off_xxl", "spe_off_xxxl" };
		// finding nth previous bond to number between
		for (int i = offerValueThresholdsCents.Count - 1; i >= 0; i--) {
			if (offerValueThresholdsCents[i] <= offerValueCents) {
				return suffixes[i];
			}
		}
		return suffixes[0];
	}

	private int getOfferValue(List<Skill> offerSkills) {
		int cardsValue = 0;

		for (int i = 0; i < offerSkills.Count; i++) {
			PriceListIds rarity = offerSkills[i].UpgradePrices;
			cardsValue += getAmountOfSkillTokens(offerSkills[i]) * cardRaritiesValuesCents[rarity];
		}

		return cardsValue;
	}

	private Skill getEquippedWeaponSkill() {
		// Matches a weapon skill by comparing its AssociatedSpecsId with the active weapon's id as
		// text; returns null if none match.
		return weapons.Find(x => x.AssociatedSpecsId.Equals(GameData.Instance.getActiveWeapon().id.ToString()));
	}

	private List<Skill> getEquippedGearSkills() {
		SkillIds[] equippedSkills = GameData.Instance.getActiveSkills();
		List<Skill> gearSkills = new List<Skill>();

		for(int i = 0; i < equippedSkills.Length; i++) {
			string skillId = equippedSkills[i].ToString();
			// Find returns null for an active skill with no matching equipment entry; such skills
			// are left out of the list.
			Skill gearSkill = equipment.Find(x => x.AssociatedSpecsId.Equals(skillId));
			if (gearSkill != null) {
				gearSkills.Add(gearSkill);
			}
		}

		return gearSkills;
	}

	/// <summary>
	/// A skill qualifies only when it is unlocked, still upgradeable, and the card count it would
	/// be offered does not exceed its missing tokens.
	/// </summary>
	private bool isSkillAvailable(Skill skill) {
		return !skill.IsLocked() && !skill.AreAllTokensFound() && !skill.IsMaxLevel()	// upgradeable
			&& skill.GetAmountOfMissingTokens() >= getAmountOfSkillTokens(skill);	// can be upgraded
	}

	/// <summary>
	/// Example with the default list: level 2 gives 15 cards, and level 12, past the list's end,
	/// takes the last entry, 50.
	/// </summary>
	private int getAmountOfSkillTokens(Skill skill) {
		List<int> cardsAmounts = cardRaritiesAmounts[skill.UpgradePrices];
		int nextLevel = GameData.Instance.getSkillLevel(skill.Id);
		return nextLevel < cardsAmounts.Count ? cardsAmounts[nextLevel] : cardsAmounts.Last();
	}

	/// <summary>
	/// All three builders run on every call, so each draws its own random numbers even if it is not
	/// picked. A candidate whose Name matches the last saved bundle is dropped, and one of the rest
	/// is picked uniformly.
	/// </summary>
	private ShopOffer chooseOffer() {
		ShopOffer passivesOffer = choosePassivesOffer();
		ShopOffer equipmentOffer = chooseEquipmentOffer();
		ShopOffer mixedOffer = chooseMixedOffer();

		List<ShopOffer> availableOffers = new List<ShopOffer>();

		if(passivesOffer != null && !wasOfferShownLastTime(passivesOffer)) {
			availableOffers.Add(passivesOffer);
		}
		if (equipmentOffer != null && !wasOfferShownLastTime(equipmentOffer)) {
			availableOffers.Add(equipmentOffer);
		}
		if (mixedOffer != null && !wasOfferShownLastTime(mixedOffer)) {
			availableOffers.Add(mixedOffer);
		}

		if (availableOffers.Count == 0) {
			return null;
		}

		int offerIndex = UnityEngine.Random.Range(0, availableOffers.Count);
		return availableOffers[offerIndex];
	}

	private bool wasOfferShownLastTime(ShopOffer offer) {
		string lastOfferTransactionId = GameData.Instance.LastDisplayedCardsBundleOffer;
		string currentOfferTransactionId = offer.Name;

		// The last displayed value is set from the offer name in SaveCardsBundleOffer, so names
		// are compared here, not transaction suffixes.
		return currentOfferTransactionId.Equals(lastOfferTransactionId);

	}

	private ShopItem skillToShopItem(Skill skill) {
		ShopItem item = ScriptableObject.CreateInstance<ShopItem>();
		item.SkillCards = new List<string> { skill.Id };

		return item;
	}
	
	/// <summary>
	/// Works on a copy so passiveSkills stays intact. The first card is the highest-level skill;
	/// because OrderByDescending is stable, ties go to the earliest skill in list order. The two
	/// others are drawn at random and removed after each draw, so no card repeats.
	/// </summary>
	private ShopOffer choosePassivesOffer() {
		ShopOffer offer = null;
		List<Skill> passiveUpgradeableSkills = new List<Skill>(passiveSkills);
		passiveUpgradeableSkills.RemoveAll(x => !isSkillAvailable(x));

		if (passiveUpgradeableSkills.Count >= 3) {

			offer = new ShopOffer();
			Skill randomMostUpgradedSkill = passiveUpgradeableSkills.OrderByDescending(x => GameData.Instance.getSkillLevel(x.Id)).First();
			passiveUpgradeableSkills.Remove(randomMostUpgradedSkill);

			offer.ShopItems.Add(skillToShopItem(randomMostUpgradedSkill));

			for (int i = 0; i < 2; i++) {
				int randomIndex = UnityEngine.Random.Range(0, passiveUpgradeableSkills.Count);
				offer.ShopItems.Add(skillToShopItem(passiveUpgradeableSkills[randomIndex]));

				passiveUpgradeableSkills.RemoveAt(randomIndex);
			}

			offer.Name = "CARDS_BUNDLE_PASSIVE";
		}

		return offer;
	}

	/// <summary>
	/// Needs at least three equipped gear skills, and every one of them must qualify. One item is
	/// added per equipped gear skill, so more than three equipped means more than three cards.
	/// </summary>
	private ShopOffer chooseEquipmentOffer() {
		List<Skill> equippedGearSkills = getEquippedGearSkills();
		if (equippedGearSkills.Count < 3) {
			return null;
		}
		for(int i = 0; i < equippedGearSkills.Count; i++) {
			if(!isSkillAvailable(equippedGearSkills[i])) {
				return null;
			}
		}
		
		ShopOffer offer = new ShopOffer();

		for (int i = 0; i < equippedGearSkills.Count; i++) {
			offer.ShopItems.Add(skillToShopItem(equippedGearSkills[i]));
		}

		offer.Name = "CARDS_BUNDLE_EQUIPMENT";

		return offer;
	}

	/// <summary>
	/// Combines one card from each category: the equipped weapon skill, one random qualifying gear
	/// skill and one random qualifying passive. It yields null if any of the three is unavailable.
	/// </summary>
	private ShopOffer chooseMixedOffer() {
		Skill equippedWeaponSkill = getEquippedWeaponSkill();

		if(equippedWeaponSkill == null || !isSkillAvailable(equippedWeaponSkill)) {
			return null;
		}

		List<Skill> equippedGearSkills = getEquippedGearSkills();
		// Iterates backwards so RemoveAt does not shift entries still to be checked.
		for (int i = equippedGearSkills.Count - 1; i >= 0; i--) {
			if (!isSkillAvailable(equippedGearSkills[i])) {
				equippedGearSkills.RemoveAt(i);
			}
		}

		if(equippedGearSkills.Count == 0) {
			return null;
		}

		int gearSkillIndex = UnityEngine.Random.Range(0, equippedGearSkills.Count);
		Skill equippedGearSkill = equippedGearSkills[gearSkillIndex];

		List<Skill> availablePassiveSkills = new List<Skill>(passiveSkills);
		availablePassiveSkills.RemoveAll(x => !isSkillAvailable(x));

		if(availablePassiveSkills.Count == 0) {
			return null;
		}

		int passiveSkillIndex = UnityEngine.Random.Range(0, availablePassiveSkills.Count);
		Skill passiveSkill = availablePassiveSkills[passiveSkillIndex];

		return new ShopOffer() {
			ShopItems = { skillToShopItem(equippedWeaponSkill), skillToShopItem(equippedGearSkill), skillToShopItem(passiveSkill) },
			Name = "CARDS_BUNDLE_MIX"
		};
	}
}
