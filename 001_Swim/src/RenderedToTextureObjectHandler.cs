using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows an offer's 3D model, which a camera renders to a texture for the popups. The model's
/// prefab is loaded from Resources by name, in the background; listeners hear when it is shown.
/// </summary>
public class RenderedToTextureObjectHandler : MonoBehaviour
{
    /// <summary>Where the shown model is placed; this object when the scene sets none.</summary>
    public GameObject RenderedObjectsParent;

    /// <summary>Raised with the shown model once its prefab has loaded.</summary>
    public Action<GameObject> OnOfferObjectAsyncLoadingCompleted;

    private GameObject shownObject;

    /// <summary>
    /// Replaces the model shown before with the one of this prefab name (a blank placeholder when
    /// there is none).
    /// </summary>
    public void ShowOfferObject(string rendered3DObjectPrefabName)
    {
        if (shownObject != null)
        {
            Destroy(shownObject);
            shownObject = null;
        }

        StartCoroutine(LoadOfferObject(rendered3DObjectPrefabName));
    }

    private IEnumerator LoadOfferObject(string prefabName)
    {
        ResourceRequest request = Resources.LoadAsync(prefabName);
        yield return request;

        Transform parent = RenderedObjectsParent != null ? RenderedObjectsParent.transform : transform;
        // An offer that names no model (a generated cards bundle) shows a blank placeholder.
        if (request.asset != null)
        {
            shownObject = (GameObject)Instantiate(request.asset, parent);
        }
        else
        {
            shownObject = new GameObject("Blank3DObject");
            shownObject.transform.SetParent(parent, false);
        }

        if (OnOfferObjectAsyncLoadingCompleted != null)
        {
            OnOfferObjectAsyncLoadingCompleted(shownObject);
        }
    }
}
