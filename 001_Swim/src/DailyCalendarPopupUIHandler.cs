/*
 * Shows a calendar event popup. On enable it registers an Android back-button action and starts
 * loading a 3D object asynchronously, with a loading indicator that is hidden when the load
 * completes. It also fills the title and description from localization keys built from the current
 * task calendar, or from the current reward calendar if there is no task calendar. Closing records
 * the calendar as seen, saves player data and destroys the popup; the OK button then runs the
 * deeplink chosen during setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyCalendarPopupUIHandler : MonoBehaviour 
{
	//3D rendered object
	public RenderedToTextureObjectHandler renderedTextureHandler;
	public string rendered3DObjectPrefabName;
	//3D loading indicator
	public GameObject loadingIndicator;
	//popup title
	public Text titleText;
	//popup description
	public Text descriptionText;

	private string _calendarName;
	private string _popupDeeplink;

	private void Start()
	{
		renderedTextureHandler.RenderedObjectsParent = GameObject.Find("3DObjects");
	}

	private void onLoading3DObjectCompleted(GameObject loadedObject)
	{
		// Unsubscribes itself so the callback fires once per enable; OnDisable also unsubscribes
		// in case the popup closes before loading finishes.
		renderedTextureHandler.OnOfferObjectAsyncLoadingCompleted -= onLoading3DObjectCompleted;

		loadingIndicator.SetActive(false);
	}

	private void OnEnable()
	{
		GameData.Instance.setAndroidBackButtonAction(closePopup);

		renderedTextureHandler.OnOfferObjectAsyncLoadingCompleted += onLoading3DObjectCompleted;
		renderedTextureHandler.ShowOfferObject(rendered3DObjectPrefabName);
		loadingIndicator.SetActive(true);

		setTitleAndDescription();
	}

	private void OnDisable()
	{
		renderedTextureHandler.OnOfferObjectAsyncLoadingCompleted -= onLoading3DObjectCompleted;
	}

	private void setTitleAndDescription()
	{
		//find Calendar name and title and description
		string titleTextName = string.Empty;
		string descriptionTextName = string.Empty;

		_popupDeeplink = string.Empty;
		_calendarName = string.Empty;

		//check for new task calendar
		DailyTaskCalendar calendar = GameData.Instance.dailyTasksDatabase.GetCurrentCalendar();
		// A task calendar takes precedence; the reward calendar is checked only when the task
		// calendar is null or has an empty calendar or lockit name.
		if(calendar != null && calendar.calendarName != string.Empty && calendar.lockitName != string.Empty)
		{
			// For example, a lockitName of "EASTER" gives the keys "EASTER_POPUP_TITLE" and
			// "EASTER_POPUP_TEXT".
			titleTextName = calendar.lockitName + "_POPUP_TITLE";
			descriptionTextName = calendar.lockitName + "_POPUP_TEXT";

			_calendarName = calendar.calendarName;
			_popupDeeplink = calendar.popupDeeplink;
			if(_popupDeeplink == string.Empty)
			{
				_popupDeeplink = "menueventrewards";
			}
		}
		else
		{
			//check for new daily rewards
			DailyRewardCalendar rewardsCalendar = GameData.Instance.dailyRewardsDatabase.GetCurrentCalendar();
			if(rewardsCalendar != null && rewardsCalendar.calendarName != string.Empty && rewardsCalendar.lockitName != string.Empty)
			{
				titleTextName = rewardsCalendar.lockitName + "_POPUP_TITLE";
				descriptionTextName = rewardsCalendar.lockitName + "_POPUP_TEXT";

				_calendarName = rewardsCalendar.calendarName;
				_popupDeeplink = rewardsCalendar.popupDeeplink;
				if(_popupDeeplink == string.Empty)
				{
					_popupDeeplink = "menudailyrewards";
				}
			}
		}

		//if there is no calendar name, or there is no loc for the given calendar name - set default title or description
		if (titleTextName == string.Empty || !Localizer.Instance.hasLocalizationFor (titleTextName)) 
		{
			// The default title depends only on whether a task calendar object exists, even if it
			// was skipped for empty names.
			titleTextName = calendar != null ? "CALENDAR_TASKS_EVENT_POPUP_TITLE" : "CALENDAR_REWARDS_EVENT_POPUP_TITLE";
		}

		if (descriptionTextName == string.Empty || !Localizer.Instance.hasLocalizationFor (descriptionTextName)) 
		{
			descriptionTextName = "CALENDAR_GENERAL_EVENT_POPUP_TEXT";
		}

		titleText.text = Localizer.text (titleTextName);
		descriptionText.text = Localizer.text (descriptionTextName);
	}

	public void closePopup()
	{
		GameData.Instance.setAndroidBackButtonAction(null);
		// Records _calendarName, which stays empty when no calendar matched.
		GameData.Instance.setLastSawCalendarPopup(_calendarName);
		GameData.Instance.savePlayerData();
		Destroy(gameObject);
	}

	public void buttonOkPressed()
	{
		// Destroy takes effect at the end of the frame, so _popupDeeplink can still be read after
		// closing.
		closePopup();

		if (_popupDeeplink != string.Empty) {
			Deeplink.Instance.execute (_popupDeeplink, false);
		}
	}
}
