/*
 * Renders icon textures for enabled base building types. Each building prefab is loaded, placed in
 * front of a dedicated scene camera and rendered once into a RenderTexture per building level.
 * Start collects the enabled building types from BaseBuildingConfig. On scene load the icons are
 * cleared when "Game" loads; any other scene requests generation, and Update starts GenerateIcons
 * while that request stands. GetBuildingIconTexture maps a building level onto the first or second
 * icon. One instance is kept through Instance, and later duplicates destroy themselves in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseBuildingRenderedTextures : MonoBehaviour
{
    private bool GenerateWhenPossible;
    private GameObject RenderCamera;
    public List<BuildingRenderedTexture> BuildingsIconTextures = new List<BuildingRenderedTexture>();
    public BaseController BaseControllerRef;
    public PositionRotationAndScale RenderCameraPosition;
    public PositionRotationAndScale RenderObjectPosition;
    public Material ObjectOverrideMaterial;
    public BuildingPrefab[] ListOfPrefabsToGenerateIconsFrom;
    public List<BaseBuildingType> ActiveBuildingTypes;
    private static BaseBuildingRenderedTextures instance = null;

    public static BaseBuildingRenderedTextures Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // A second copy destroys its whole GameObject, and the first stays as Instance.
        if (instance != null && instance != this)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
    }

    void Start()
    {
        // Rebuilds the list from config, skipping disabled entries, BUILDING_NONE and repeated
        // types, so serialized entries are discarded.
        ActiveBuildingTypes.Clear();

        foreach (var item in BaseBuildingConfig.Instance.BuildingsConfiguration)
        {
            if (item.Enabled && item.Type != BaseBuildingType.BUILDING_NONE && ActiveBuildingTypes.Contains(item.Type) == false)
            {
                ActiveBuildingTypes.Add(item.Type);
            }
        }
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnApplicationQuit()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene CurrentScene, LoadSceneMode mode)
    {
        // Names are compared ignoring case; entering Game drops the icons, and any other scene
        // asks for them to be regenerated.
        if (CurrentScene.name.Equals("Game", System.StringComparison.OrdinalIgnoreCase))
        {
            BuildingsIconTextures.Clear();
        }
        else
        {
            GenerateWhenPossible = true;
        }
    }

    void Update()
    {
        // The coroutine runs synchronously up to its first yield, and GenerateIcons clears the
        // flag before it yields, so later frames start no second run. If the camera is missing the
        // flag stays set and the next frame retries.
        if (GenerateWhenPossible)
        {
            StartCoroutine(GenerateIcons());
        }
    }

    IEnumerator GenerateIcons()
    {
        #region Generating The Buildings Icons
        // Generation runs only when no icons exist yet and at least one prefab is listed.
        if (BuildingsIconTextures.Count == 0 && ListOfPrefabsToGenerateIconsFrom.Length > 0 && GenerateWhenPossible)
        {
            if (RenderCamera == null)
            {
                RenderCamera = GameObject.Find("BuildingsRenderToTexture");
            }

            if (RenderCamera == null)
            {
                yield break;
            }

            GenerateWhenPossible = false;

            // Disabling the camera means it draws only on the explicit Render calls below.
            RenderCamera.GetComponent<Camera>().enabled = false;

            RenderCamera.transform.position = RenderCameraPosition.Position;
            RenderCamera.transform.localEulerAngles = RenderCameraPosition.Rotation;
            RenderCamera.transform.localScale = RenderCameraPosition.Scale;

            foreach (BuildingPrefab Prefab in ListOfPrefabsToGenerateIconsFrom)
            {
                // Prefabs whose type is not enabled in config get no entry, so lookups for that
                // type return null.
                if (ActiveBuildingTypes.Contains(Prefab.BuildingType) == false)
                {
                    continue;
                }

                BuildingRenderedTexture RenderedTextureForBuilding = new BuildingRenderedTexture();
                RenderedTextureForBuilding.BuildingType = Prefab.BuildingType;

                string ThePrefab = null;
                Vector3 ThePrefabOverridePosition = Vector3.zero;
                Vector3 ThePrefabOverrideRotation = Vector3.zero;
                Vector3 ThePrefabOverrideScale = Vector3.zero;

                // Two passes, one for the level 1 prefab path and one for level 2, each with its
                // own placement overrides.
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        ThePrefab = Prefab.BuildingPrefabLevel1Path;
                        ThePrefabOverridePosition = Prefab.BuildingPrefabLevel1PositionOverride;
                        ThePrefabOverrideRotation = Prefab.BuildingPrefabLevel1RotationOverride;
                        ThePrefabOverrideScale = Prefab.BuildingPrefabLevel1ScaleOverride;
                    }

                    if (i == 1)
                    {
                        ThePrefab = Prefab.BuildingPrefabLevel2Path;
                        ThePrefabOverridePosition = Prefab.BuildingPrefabLevel2PositionOverride;
                        ThePrefabOverrideRotation = Prefab.BuildingPrefabLevel2RotationOverride;
                        ThePrefabOverrideScale = Prefab.BuildingPrefabLevel2ScaleOverride;
                    }

                    // A null path skips that level and leaves its icon null.
                    if (ThePrefab != null)
                    {
                        ResourceRequest ObjAsync = Resources.LoadAsync(ThePrefab);

                        // Loads asynchronously, yielding one frame at a time until the request is
                        // done.
                        while (!ObjAsync.isDone)
                        {
                            yield return null;
                        }

                        GameObject Obj = (GameObject)UnityEngine.Object.Instantiate(ObjAsync.asset);
                        Obj.gameObject.transform.SetParent(RenderCamera.transform);
                        Obj.gameObject.transform.localPosition = RenderObjectPosition.Position;
                        // A zero vector means no override, so the RenderObjectPosition default is
                        // kept; the same holds for rotation and scale.
                        if (ThePrefabOverridePosition != Vector3.zero)
                        {
                            Obj.gameObject.transform.localPosition = ThePrefabOverridePosition;
                        }
                        Obj.gameObject.transform.localEulerAngles = RenderObjectPosition.Rotation;
                        if (ThePrefabOverrideRotation != Vector3.zero)
                        {
                            Obj.gameObject.transform.localEulerAngles = ThePrefabOverrideRotation;
                        }
                        Obj.gameObject.transform.localScale = RenderObjectPosition.Scale;
                        if (ThePrefabOverrideScale != Vector3.zero)
                        {
                            Obj.gameObject.transform.localScale = ThePrefabOverrideScale;
                        }

                        // Only MeshRenderers on the root object get the override material here;
                        // SetSkinnedMeshRendererMaterials is given the same material for skinned
                        // meshes.
                        MeshRenderer[] MR = Obj.gameObject.GetComponents<MeshRenderer>();
                        foreach (MeshRenderer m in MR)
                        {
                            m.material = ObjectOverrideMaterial;
                        }
                        BaseControllerRef.SetSkinnedMeshRendererMaterials(Obj.gameObject, ObjectOverrideMaterial);

                        // The HealthHandler is disabled and any direct child named
                        // EnemyHealthBarPrefab is removed before rendering.
                        HealthHandler HH = Obj.gameObject.GetComponentInChildren<HealthHandler>();
                        if (HH != null)
                        {
                            HH.enabled = false;
                        }

                        foreach (Transform child in Obj.gameObject.transform)
                        {
                            if (child.gameObject.name.Equals("EnemyHealthBarPrefab"))
                            {
                                UnityEngine.Object.DestroyImmediate(child.gameObject);
                            }
                        }

                        // Icons are 512 pixels square, or 256 on low quality, with a 16-bit depth
                        // buffer; the format falls back to ARGB32 where ARGB1555 is unsupported.
                        int TextureSize = 512;
                        if (QualityManager.GetSelectedQuality() == QualityMode.QUALITY_LOW)
                        {
                            TextureSize = 256;
                        }

                        RenderTextureFormat TextureFormat = RenderTextureFormat.ARGB1555;
                        if (SystemInfo.SupportsRenderTextureFormat(TextureFormat) == false)
                        {
                            TextureFormat = RenderTextureFormat.ARGB32;
                        }
                        RenderTexture RT = new RenderTexture(TextureSize, TextureSize, 16, TextureFormat);
                        RT.antiAliasing = 2;
                        RT.Create();

                        // Each level render gets its own texture stored in the entry; the camera's
                        // targetTexture is left on the last one.
                        RenderCamera.GetComponent<Camera>().targetTexture = RT;
                        RenderCamera.GetComponent<Camera>().Render();

                        if (i == 0)
                        {
                            RenderedTextureForBuilding.BuildingIconLevel1 = RT;
                        }
                        if (i == 1)
                        {
                            RenderedTextureForBuilding.BuildingIconLevel2 = RT;
                        }

                        // The instance is removed right after rendering; the image stays in the
                        // texture.
                        UnityEngine.Object.DestroyImmediate(Obj.gameObject);
                    }
                }

                BuildingsIconTextures.Add(RenderedTextureForBuilding);
            }
        }
        #endregion
    }

    /// <summary>
    /// Returns null when there are no icons, the type has no entry or the level is outside 1 to 6.
    /// Levels 1 to 3 use the first icon and 4 to 6 the second, so level 5 gives BuildingIconLevel2.
    /// </summary>
    public RenderTexture GetBuildingIconTexture(BaseBuildingType BuildingType, int Level)
    {
        if (BuildingsIconTextures.Count == 0)
        {
            return null;
        }

        RenderTexture ReturnTexture = null;

        foreach (BuildingRenderedTexture element in BuildingsIconTextures)
        {
            if (element.BuildingType == BuildingType)
            {
                switch (Level)
                {
                    case 1:
                    case 2:
                    case 3:
                        ReturnTexture = element.BuildingIconLevel1;
                        break;
                    case 4:
                    case 5:
                    case 6:
                        ReturnTexture = element.BuildingIconLevel2;
                        break;
                }

                // Returns on the first entry with a matching type.
                return ReturnTexture;
            }
        }

        return ReturnTexture;
    }
}
