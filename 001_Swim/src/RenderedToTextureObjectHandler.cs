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
    /// Replaces the model shown before with the one of this prefab name.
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
        shownObject = (GameObject)Instantiate(request.asset, parent);

        if (OnOfferObjectAsyncLoadingCompleted != null)
        {
            OnOfferObjectAsyncLoadingCompleted(shownObject);
        }
    }
}
