using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A panel with the details of a chest; while it is open the back button closes it.
/// </summary>
public class ChestDetailsPanelHandler : MonoBehaviour
{
	public TokenCurrencyChest ChestConfig;
	public bool IsBuyButtonVisible;
	public RawImage Chest3DImage;
	public Text HeaderText;
	public GameObject BuyButton;

	protected virtual void OnEnable()
	{
		if (BuyButton != null)
		{
			BuyButton.SetActive(IsBuyButtonVisible);
		}
		if (AndroidBackButtonManager.Instance != null)
		{
			AndroidBackButtonManager.Instance.SetAndroidBackButton(ClosePanel);
		}
	}

	public void ClosePanel()
	{
		gameObject.SetActive(false);
		if (AndroidBackButtonManager.Instance != null)
		{
			AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		}
	}
}
