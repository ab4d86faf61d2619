using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using peltavik.UGUI;

namespace peltavik.Example
{
	/// <summary>
	/// A label that gives its text's localization key, as a game's localized text component would.
	/// </summary>
	public class LocalizedLabel : MonoBehaviour, ILocalizationIDProvider
	{
		public string Key;

		public string GetTextID()
		{
			return Key;
		}
	}

	/// <summary>
	/// Builds a main menu screen from peltavik's marker components and reads back what a QA tool reads.
	/// </summary>
	public static class ScreenExample
	{
		static void Main()
		{
			foreach (string line in Read(BuildScreen()))
			{
				Console.WriteLine(line);
			}
		}

		// A full-screen overlay canvas marked as the "MainMenu" screen, holding a list of two mode buttons,
		// a settings button and a title text whose label gives its localization key.
		public static GameObject BuildScreen()
		{
			RectTransform root = Ui("MainMenu", null, Vector2.zero, new Vector2(Screen.width, Screen.height));
			root.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			root.gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			root.gameObject.AddComponent<QSScreen>().ScreenName = "MainMenu";

			RectTransform modes = Ui("Modes", root, new Vector2(0f, -300f), new Vector2(800f, 500f));
			modes.gameObject.AddComponent<QSButtonListProvider>().ListName = "GameModes";
			Ui("Campaign", modes, new Vector2(0f, 100f), new Vector2(600f, 150f)).gameObject.AddComponent<QSButtonListElement>();
			Ui("Horde", modes, new Vector2(0f, -100f), new Vector2(600f, 150f)).gameObject.AddComponent<QSButtonListElement>();

			Ui("Settings", root, new Vector2(440f, 860f), new Vector2(120f, 120f)).gameObject.AddComponent<QSButtonProvider>();

			RectTransform title = Ui("Title", root, new Vector2(0f, 500f), new Vector2(900f, 200f));
			title.gameObject.AddComponent<LocalizedLabel>().Key = "MAIN_MENU_TITLE";
			title.gameObject.AddComponent<QSTextBoxProvider>();
			return root.gameObject;
		}

		// The screen's name, its lists with their items, its buttons with their screen positions
		// (top-left origin, centre as a fraction of the screen) and its text boxes with their keys.
		public static List<string> Read(GameObject screen)
		{
			var lines = new List<string> { "screen " + screen.GetComponent<QSScreen>().ScreenName };
			foreach (QSButtonListProvider list in screen.GetComponentsInChildren<QSButtonListProvider>())
			{
				lines.Add("list " + list.ListName);
				foreach (QSButtonListElement item in list.GetComponentsInChildren<QSButtonListElement>())
				{
					lines.Add("  " + Describe(Button.FromTransform(item.GetComponent<RectTransform>())));
				}
			}
			foreach (QSButtonProvider button in screen.GetComponentsInChildren<QSButtonProvider>())
			{
				lines.Add("button " + Describe(Button.FromTransform(button.GetComponent<RectTransform>())));
			}
			foreach (QSTextBoxProvider text in screen.GetComponentsInChildren<QSTextBoxProvider>())
			{
				lines.Add("text box " + text.name + " key " + text.GetComponent<ILocalizationIDProvider>().GetTextID());
			}
			return lines;
		}

		static string Describe(Button button)
		{
			Rect r = button.PositionRect;
			return string.Format(CultureInfo.InvariantCulture, "{0} at ({1}, {2}) size {3}x{4} centre ({5:0.###}, {6:0.###})",
				button.Name, r.x, r.y, r.width, r.height, button.Center.x, button.Center.y);
		}

		static RectTransform Ui(string name, Transform parent, Vector2 position, Vector2 size)
		{
			RectTransform rect = new GameObject(name).AddComponent<RectTransform>();
			rect.SetParent(parent);
			rect.anchoredPosition = position;
			rect.sizeDelta = size;
			return rect;
		}
	}
}
