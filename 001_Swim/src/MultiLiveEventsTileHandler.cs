/*
 * Shows several live events as tabs, with one tile and one button per event and only the selected
 * tab's tile visible. Events whose tournament has an end message get a result tile, and the others
 * get a tile chosen by event type. The first SetEvents call builds all tiles and buttons. Later
 * calls, and any refresh request from a tile, instead ask the panel handler to destroy and
 * regenerate its tiles. Search state and destruction are passed on to each existing tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiLiveEventsTileHandler : MonoBehaviour
{


    [Header("Event Tiles")]
    public LiveEventsTileHandler coopTilePrefab;
    public LiveEventsTileHandler hordeTilePrefab;
    public LiveEventsTileHandler bossFightTilePrefab;
    public LiveEventsTileHandler versusTilePrefab;
    public TournamentResultTileHandler tournamentResultTilePrefab;
    public LiveEventButtonHandler buttonPrefab;
    public GameObject tileContainer;
    public GameObject buttonsContainer;

    private GameObject[] _tiles;
    private LiveEventButtonHandler[] _buttons;
    private int _activeTab;

    /// <summary>
    /// Read from GameData on each SetEvents call and matched to events by GetTournamentEndMessage.
    /// </summary>
    List<SWIMManager.TournamentEndMessage> tournamentEndMessages;
    List<LiveEvent> events;
    LiveEventsPanelHandler eventsPanelHandler;
    /// <summary>
    /// Passed to event tiles as their button id; result tiles get their event index instead.
    /// </summary>
    int scrollIndex;

    public void SetEvents(List<LiveEvent> InEvents, LiveEventsPanelHandler inEventsPanelHandler, int inIndex)
    {
        events = InEvents;
        tournamentEndMessages = GameData.Instance.GetTournamentEndMessages();
        scrollIndex = inIndex;
        eventsPanelHandler = inEventsPanelHandler;

        // Tiles already exist, so each event triggers a full regeneration through the panel
        // handler rather than new tiles being built here.
        if (_tiles != null)
        {
            for (int i = 0; i < events.Count; i++)
            {
                RefreshTile(i);
            }

            return;
        }

        // Both arrays are sized by this first event list.
        _tiles = new GameObject[events.Count];
        _buttons = new LiveEventButtonHandler[events.Count];

        for (int i = 0; i < events.Count; i++)
        {
            CreateTile(i, GetTournamentEndMessage(i));
        }
    }

    private SWIMManager.TournamentEndMessage GetTournamentEndMessage(int i)
    {
        // A message matches on tournament id and event type, and its level is one-based: an event
        // at level 0 matches a message at level 1. The first match wins, and null means the event
        // gets a type-based tile.
        for (int j = 0; j < tournamentEndMessages.Count; j++)
        {
            if (tournamentEndMessages[j].tid == events[i].tournamentId && tournamentEndMessages[j].tcfg.eventLevel == events[i].eventLevel + 1 && tournamentEndMessages[j].tcfg.eventType == events[i].eventType)
            {
                return tournamentEndMessages[j];
            }
        }

        return null;
    }

    private void CreateTile(int inIndex, SWIMManager.TournamentEndMessage tournamentEndMessage)
    {
        LiveEventsTileHandler prefab = null;

        GameObject tileObject = null;
        if (tournamentEndMessage != null)
        {
            TournamentResultTileHandler tileHandler = Instantiate(tournamentResultTilePrefab, tileContainer.transform);
            if (tileHandler != null)
            {
                tileHandler.setTournamentResult(tournamentEndMessage, inIndex, eventsPanelHandler);
                tileHandler.setButtonId(inIndex);
                // Both tile kinds report refresh requests to RefreshTile.
                tileHandler.OnNeedRefresh += RefreshTile;
                tileObject = tileHandler.gameObject;
            }
        }
        else
        {
            if (events[inIndex].eventType == "HORDE")
            {
                prefab = hordeTilePrefab;
            }
            else if (events[inIndex].eventType == "BOSSFIGHT")
            {
                prefab = bossFightTilePrefab;
            }
            else if (events[inIndex].eventType == "COOP")
            {
                prefab = coopTilePrefab;
            }
            else if (events[inIndex].eventType == "VERSUS")
            {
                prefab = versusTilePrefab;
            }

            // An unknown event type returns here, before a button is made or a tile is stored, so
            // both of its slots stay null.
            if (prefab == null)
            {
                return;
            }

            LiveEventsTileHandler handler = Instantiate(prefab, tileContainer.transform);
            handler.SetEvent(events[inIndex], eventsPanelHandler, inIndex);
            handler.SetButtonsID(scrollIndex);
            handler.SetLiveEventsPanelHandler(eventsPanelHandler);
            handler.OnNeedRefresh += RefreshTile;
            tileObject = handler.gameObject;
        }

        // A button is made only if this slot has none yet.
        if (_buttons[inIndex] == null)
        {
            LiveEventButtonHandler button = Instantiate(buttonPrefab, buttonsContainer.transform);
            string buttonName = string.Empty;
            // Horde and boss fight labels use a one-based level key, so level 2 gives
            // HORDE_LEVEL_3. Any other type uses its type string as the key.
            if (events[inIndex].eventType == "HORDE")
            {
                buttonName = Localizer.text("HORDE_LEVEL_" + (events[inIndex].eventLevel + 1));
            }
            else if (events[inIndex].eventType == "BOSSFIGHT")
            {
                buttonName = Localizer.text("BOSSFIGHT_LEVEL_" + (events[inIndex].eventLevel + 1));
            }
            else if (events[inIndex].eventType == events[inIndex].eventType)
            {
                buttonName = Localizer.text(events[inIndex].eventType);
            }

            button.name = events[inIndex].eventType;
            button.SetButton(buttonName, inIndex, events[inIndex].tournamentId);

            button.OnClick += ButtonPress;

            // The first tab starts selected, matching the initial _activeTab of 0.
            if (inIndex == 0)
            {
                button.Select(true);
            }

            _buttons[inIndex] = button;
        }

        // Only the first tile starts visible; the rest stay hidden until their tab is pressed.
        if (inIndex > 0)
        {
            tileObject.SetActive(false);
        }

        _tiles[inIndex] = tileObject;
    }

    public void ButtonPress(int buttonIndex)
    {
        // Pressing the tab that is already active does nothing.
        if (_activeTab == buttonIndex)
        {
            return;
        }

        // A first event of an unknown type has neither tab nor tile.
        if (_tiles[_activeTab] != null)
        {
            _buttons[_activeTab].Select(false);
            _tiles[_activeTab].SetActive(false);
        }
        _activeTab = buttonIndex;
        _tiles[_activeTab].SetActive(true);
        _buttons[_activeTab].Select(true);
    }

    public void RefreshTile(int buttonIndex)
    {
        // The index is not used: any refresh rebuilds every tile through the panel handler.
        eventsPanelHandler.DestroyTiles();
        eventsPanelHandler.ReGenerate();
    }

    public void OnSearchStateChange(bool isSearching)
    {
        for (int i = 0; i < _tiles.Length; i++)
        {
            // An event of an unknown type has no tile.
            if (_tiles[i] == null)
                continue;
            // Only result tiles are told about the bot search; event tiles are left alone.
            TournamentResultTileHandler tileHandler = _tiles[i].GetComponent<TournamentResultTileHandler>();
            if (tileHandler)
            {
                tileHandler.OnSearchForBots(isSearching);
            }
        }
    }

    public void HandleDestroy()
    {
        for (int i = 0; i < _tiles.Length; i++)
        {
            // A tile is either an event tile or a result tile, and each is told to clean up in its
            // own way. An event of an unknown type has no tile.
            if (_tiles[i] == null)
                continue;
            LiveEventsTileHandler handler = _tiles[i].GetComponent<LiveEventsTileHandler>();

            if (handler)
            {
                handler.HandleDestroy();
            }
            else
            {
                TournamentResultTileHandler tileHandler = _tiles[i].GetComponent<TournamentResultTileHandler>();
                if (tileHandler)
                {
                    tileHandler.HandleDestroy();
                }
            }
        }
    }
}
