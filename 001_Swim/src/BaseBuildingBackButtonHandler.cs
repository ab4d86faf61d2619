using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingBackButtonHandler : BackButtonHandler
{

    override protected void Update()
    {
        // Escape maps to the Android back button. GameData's own back action takes priority; only
        // when it reports nothing handled does this fall through.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            //android back button for sounds
            //if sound active turn off else do other
            if (!GameData.Instance.executeAndroidBackButtonAction())
            {
                //to close pause ui
                GameObject PauseScreen = GameObject.Find("PauseBase");
                // GameObject.Find returns only active objects, so this branch runs only while the
                // pause screen is shown.
                if (PauseScreen != null)
                {
                    // button to pause ui
                    PauseScreen.GetComponent<PauseScreenHandler>().togglePause();
                }
                else
                {
                    //close base building to menu if no UI element is open
                    BaseController BaseControllerScript = GameObject.Find("BaseController").GetComponent<BaseController>();
                    BaseControllerScript.ShowExitToMenuPopup();
                }
            }
        }
    }
}
