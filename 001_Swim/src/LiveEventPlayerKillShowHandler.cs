/*
 * Pools a fixed number of kill-feed tiles created at startup and hands each incoming kill to a
 * free tile, queuing the kill when every tile is busy. A tile hands itself back through EndShowing
 * when its display ends. EndShowing puts that tile at the end of the free list and, if a kill is
 * waiting, gives the oldest waiting kill to the first free tile. Outside the live event versus
 * mode the object disables itself in Awake and creates no tiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiveEventPlayerKillShowHandler : MonoBehaviour {

    public LiveEventPlayerKillTileHandler tilePrefab;
    public int objectsToSpawn = 6;

    private List<LiveEventPlayerKillTileHandler> tiles = new List<LiveEventPlayerKillTileHandler>();

    private List<PlayerKilledShow> nextDeathToShow = new List<PlayerKilledShow>();

    // Use this for initialization
    void Awake () {
        if (!GameData.Instance.isLiveEventVersus()) {
            gameObject.SetActive(false);
            return;
        }

        // Each tile starts hidden and gets a reference back to this handler so it can return
        // itself.
        for (int i = 0; i < objectsToSpawn; i++) {
            tiles.Add(Instantiate(tilePrefab, this.transform));
            tiles[tiles.Count - 1].gameObject.SetActive(false);
            tiles[tiles.Count - 1].liveEventPlayerKillShowHandler = this;
        }
    }

    public void EndShowing(LiveEventPlayerKillTileHandler tile) {
        // If the list was empty, tiles[0] is the tile just returned, so it is reused at once;
        // queued kills are shown oldest first.
        tiles.Add(tile);
        if (nextDeathToShow.Count > 0) {
            tiles[0].ShowKill(nextDeathToShow[0]);
            tiles.RemoveAt(0);
            nextDeathToShow.RemoveAt(0);
        }
    }

    /// <summary>
    /// Shows the kill on screen, or queues it when no tile is free.
    /// </summary>
    /// <param name="inData">Kill data.</param>
    public void ShowKill(PlayerKilledShow inData) {
        if (tiles.Count == 0) {
            nextDeathToShow.Add(inData);
            return;
        }

        tiles[0].ShowKill(inData);
        tiles.RemoveAt(0);
    }

    public class PlayerKilledShow {

        public string attacker;
        public int attackerTeamID;
        public string target;
        public int targetTeamID;
        public string attackSource;


        /// <summary>
        /// A team ID of -1 leaves the tile's text color untouched, and an empty attackSource makes
        /// the tile show its no-weapon sprite.
        /// </summary>
        public PlayerKilledShow(string attacker, string target, string attackSource = "", int attackerTeamID = -1, int targetTeamID = -1) {
            this.attacker = attacker;
            this.attackerTeamID = attackerTeamID;
            this.target = target;
            this.targetTeamID = targetTeamID;
            this.attackSource = attackSource;
        }
    }
}
