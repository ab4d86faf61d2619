/*
 * Sets the fill amount of the progress fill's Image, normally from 0 to 1, and does nothing when
 * no Image is attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingCrystalProgressHandler : MonoBehaviour {

    public GameObject CrystalsProgressRoot;
    public GameObject CrystalsProgressFill;

    public void SetProgress(float Value) {
        if (CrystalsProgressFill.GetComponent<Image>() != null) {
            CrystalsProgressFill.GetComponent<Image>().fillAmount = Value;
        }
    }
}
