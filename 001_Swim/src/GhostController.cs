/*
 * Spawns ghost copies of the player and tells listeners about them. The singleton is found lazily
 * in the scene. Each spawn loads the player prefab from Resources, adds a GhostHandler,
 * initialises it with a position and optional session data, and hands the object to
 * LevelController for activation after 0.1. It then adds the object to the spawned list and
 * invokes every registered callback in registration order. The synchronous overload spawns at the
 * live player's position with no data. The coroutine overload loads asynchronously and applies the
 * session data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhostController : MonoBehaviour
{
    public delegate void GhostSpawnDelegate(GameObject ghost);

    /// <summary>
    /// Cached on first access to Instance.
    /// </summary>
    private static GhostController _instance;

    public static GhostController Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed controller as null, so a stale
            // reference triggers a fresh scene lookup.
            if (_instance == null)
            {
                _instance = FindObjectOfType<GhostController>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Created on the first registration and stays null until then, which is why both removal and
    /// invocation check for null.
    /// </summary>
    private List<GhostSpawnDelegate> _onSpawnCallbacks;
    private List<GameObject> _spawnedGhostList = new List<GameObject>();

    void Start()
    {
    }

    public void addOnSpawnCallback(GhostSpawnDelegate callback)
    {
        if (_onSpawnCallbacks == null)
        {
            _onSpawnCallbacks = new List<GhostSpawnDelegate>();
        }

        // Registering the same delegate twice is ignored, so each listener fires once per spawn.
        if (_onSpawnCallbacks.Contains(callback))
        {
            return;
        }

        _onSpawnCallbacks.Add(callback);
    }

    public void removeOnSpawnCallback(GhostSpawnDelegate callback)
    {
        if (_onSpawnCallbacks == null || !_onSpawnCallbacks.Contains(callback))
        {
            return;
        }

        _onSpawnCallbacks.Remove(callback);
    }

    public void spawnGhost()
    {
        GameObject ghostObject = Instantiate(Resources.Load("Prefabs/Characters/Player"), Vector3.zero, Quaternion.identity) as GameObject;
        GhostHandler ghostHandler = ghostObject.AddComponent<GhostHandler>();
        ghostHandler.initGhostObject(LevelController.Instance.player.transform.position, null);
        LevelController.Instance.activateObject(ghostObject, 0.1f);
        _spawnedGhostList.Add(ghostObject);
        // The condition is re-evaluated on every pass, so a callback that registers another
        // listener during this loop also sees that listener invoked for this ghost.
        for (int i = 0; _onSpawnCallbacks != null && i < _onSpawnCallbacks.Count; i++)
        {
            _onSpawnCallbacks[i].Invoke(ghostObject);
        }

    }


    public void spawnGhost(SessionPlayerGhostData ghostInfo, Vector3 position)
    {
        StartCoroutine(spawnGhostCoroutine(ghostInfo, position));
    }


    IEnumerator spawnGhostCoroutine(SessionPlayerGhostData ghostInfo, Vector3 spawnPosition)
    {
        ResourceRequest AsyncLoadedObj = Resources.LoadAsync("Prefabs/Characters/Player");

        while (!AsyncLoadedObj.isDone)
            yield return null;

        // Instantiate runs Awake synchronously, so components reading PlayerSkillsData.playerID
        // during creation see the ghost's index; resetting it to -1 right after keeps later
        // instantiations from picking it up.
        PlayerSkillsData.playerID = ghostInfo.index;

        GameObject ghostObject = Instantiate(AsyncLoadedObj.asset, Vector3.zero, Quaternion.identity) as GameObject;

        PlayerSkillsData.playerID = -1;
        GhostHandler ghostHandler = ghostObject.AddComponent<GhostHandler>();
        ghostHandler.initGhostObject(spawnPosition, ghostInfo);
        LevelController.Instance.activateObject(ghostObject, 0.1f);
        _spawnedGhostList.Add(ghostObject);
        for (int i = 0; _onSpawnCallbacks != null && i < _onSpawnCallbacks.Count; i++)
        {
            _onSpawnCallbacks[i].Invoke(ghostObject);
        }

    }

    public List<GameObject> getSpawnedGhosts() {

        // Returns the live list itself, so callers see later spawns and any changes they make
        // affect this controller.
        return _spawnedGhostList;

    }
}
