/*
 * Shows the player's crystal count from GameData and refreshes it on Start and on every enable.
 * SetAmount sets a new value and can also play particle effects through the
 * BaseCurrencyEffectsHandler on the same object. It also briefly swaps the icon to a shine
 * material.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

// Handles the crystal amount display on the build/edit menu.

public class BaseBuildingMenuCrystalsAmountHandler : MonoBehaviour {

	private BaseCurrencyEffectsHandler BaseCurrencyEffects;

	public Text CrystalsAmount;

	public GameObject IconObject;

	public Material ShineMaterial;

	public void Awake()
	{
		// The effects handler must sit on this same GameObject, because SetAmount and
		// ActivateShine use it without a null check.
		BaseCurrencyEffects = GetComponent<BaseCurrencyEffectsHandler>();
	}

	void Start () 
	{
		CrystalsAmount.text = GameData.Instance.getCrystals().ToString();	
	}

    void OnEnable()
    {
        CrystalsAmount.text = GameData.Instance.getCrystals().ToString();
    }

	public void ActivateShine() 
	{
		BaseCurrencyEffects.CurrencySpecialParticles();

		IconObject.GetComponent<Image>().material = ShineMaterial;

		// After 1.5 s, DeactivateShine is called by name and puts the icon back on its default
		// material.
		Invoke("DeactivateShine", 1.5f);
	}

	void DeactivateShine()
	{
		IconObject.GetComponent<Image>().material = null;
	}

	//SET crystal amount, add "NoParticles" true to disable the flying particles effect
	public void SetAmount(int NewAmount, bool NoParticles = false)
	{
		if (!NoParticles) 
		{
			BaseCurrencyEffects.CurrencyAmountIncreased();
		}

		// ActivateShine also plays special particles, so passing NoParticles does not suppress
		// those whenever ShineMaterial is set.
		if (ShineMaterial != null) 
		{
			ActivateShine();		
		}

		CrystalsAmount.text = NewAmount.ToString();
	}

	public GameObject GetIconObject()
	{
		return IconObject;
	}
}
