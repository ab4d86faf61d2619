/*
 * Spreads up to three crystal pickups for the current level over generated spawn points and awards
 * crystals as each one is picked up. Start on the original object skips slots already collected,
 * reuses itself for the first remaining slot and instantiates linked copies for the rest. Copies
 * are flagged as children and skip setup. Update on the original watches each linked pickup and,
 * once its progress reaches 1, tweens that slot's crystal amount into the counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveCrystals : ObjectivePickUpItem {
    private class CrystalsSpawn {
        public int crystalsId;
        public int crystalsAmount;
        public ObjectivePickUpItem linkedObjective;

        public CrystalsSpawn(int id, int amount, ObjectivePickUpItem objective) {
            crystalsId = id;
            crystalsAmount = amount;
            linkedObjective = objective;
        }
    }

    public GameObject objectiveCrystalsPrefab;
    public int minCrystalsAmount = 2;
    public int maxCrystalsAmount = 5;
    private int numberOfSpawns = 3;
    bool childObjective;
    private ObjectivePickUpItem _pickupHandler;
    private List<CrystalsSpawn> _crystals;

    protected virtual void Start() {
        int displayedCrystals = 0;
        for (int i = 0; i < numberOfSpawns; i++) {
            if (GameData.Instance.isCrystalsCollected(GameData.Instance.getSessionLevel(), i)) {
                displayedCrystals++;
            }
        }
        // When all three slots are already collected for this level, the object is disabled and
        // nothing spawns.
        if (displayedCrystals >= numberOfSpawns) {
            this.gameObject.SetActive(false);
            return;
        }
        if (childObjective) {
            return;
        }
        _pickupHandler = GetComponent<ObjectivePickUpItem>();

        LevelGenerator generator = LevelController.Instance.gameObject.GetComponent<LevelGenerator>();

        List<Vector3> spawns = generator.getSpawns(2, 5);
        if (spawns.Count < numberOfSpawns) {
            spawns = generator.getSpawns(1, 5);
        }
        // Sorts points by descending distance from the world origin, so the first position taken
        // after this object's own is the farthest point.
        spawns.Sort((a, b) => {
            return b.sqrMagnitude.CompareTo(a.sqrMagnitude);
        });

        _crystals = new List<CrystalsSpawn>();

        int index = 0;
        Vector3 thisPos = transform.position;
        for (int i = 0; i < numberOfSpawns && spawns.Count > 0; i++) {
            // Random.Range on integers excludes the upper bound, hence the +1; with 2 and 5,
            // amounts run from 2 to 5.
            int crystalsAmount = Random.Range(minCrystalsAmount, maxCrystalsAmount + 1);
            if (!GameData.Instance.isCrystalsCollected(GameData.Instance.getSessionLevel(), i)) {

                ObjectivePickUpItem objective;
                if (_crystals.Count == 0) {
                    objective = _pickupHandler;
                    // The first uncollected slot keeps this object; if slot 0 is already
                    // collected, the object moves onto the next spawn point.
                    transform.position = thisPos;
                }
                else {
                    GameObject go = Instantiate(objectiveCrystalsPrefab, transform.parent);
                    LevelController.increaseMeshBounds(go, 1f);
                    // Set straight after Instantiate, before the copy's Start runs, so the copy
                    // skips this setup.
                    go.GetComponent<ObjectiveCrystals>().childObjective = true;
                    go.transform.position = thisPos;
                    objective = go.GetComponent<ObjectivePickUpItem>();
                    objective.SetActive();
                    _pickupHandler.LinkObjective(objective);
                }

                _crystals.Add(new CrystalsSpawn(i, crystalsAmount, objective));
            }
            // Each slot consumes a point even when it is skipped. The first point is taken from
            // index 0 and later ones at random, and the loop ends early when points run out.
            thisPos = spawns[index];
            spawns.RemoveAt(index);
            index = Random.Range(0, spawns.Count);
        }
    }

    protected override void Update() {
        base.Update();
        if (childObjective) {
            return;
        }
        // Iterates backwards so that RemoveAt does not skip entries.
        for (int i = _crystals.Count - 1; i >= 0; i--) {
            if (_crystals[i].linkedObjective.GetProgress(false) >= 1) {
                LevelController.Instance.crystalsCounter.tweenCrystals(_crystals[i].linkedObjective.transform.position, _crystals[i].crystalsAmount, _crystals[i].crystalsId);
                _crystals.RemoveAt(i);
                AudioManager.Instance.playSound(SoundIds.SOUND_CRYSTALS_PICKUP);
            }
        }
    }
}
