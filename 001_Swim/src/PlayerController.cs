using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player character's controls and identity: its name over its head, its team, and whether
/// it takes input.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public Text playerNameText;
    public Behaviour objectiveIndicator;
    public int teamID;

    public event Action OnNameChange;

    private bool _disabled;
    private bool _showingEndResults;
    private bool _autoTargeting;

    /// <summary>Once in the level, the player (or a ghost) is counted among its players and announced.</summary>
    void Start()
    {
        LevelController level = LevelController.Instance;
        if (level != null)
        {
            level.registerPlayer(gameObject);
            if (level.PlayerSpawnCallback != null)
            {
                level.PlayerSpawnCallback(this);
            }
        }
    }

    public void setPlayerName(string playerName)
    {
        playerNameText.text = playerName;
        if (OnNameChange != null)
        {
            OnNameChange();
        }
    }

    /// <summary>Puts the player in a team; the team's colour is only a look.</summary>
    public void setPlayerColor(int team)
    {
        teamID = team;
    }

    public void setShowingEndResults(bool showing)
    {
        _showingEndResults = showing;
    }

    public void setAutoTargeting(bool autoTargeting)
    {
        _autoTargeting = autoTargeting;
    }

    /// <summary>Stops the player's movement and shooting.</summary>
    public void disablePlayer()
    {
        _disabled = true;
        setComponentsEnabled(false);
    }

    public void enablePlayer()
    {
        _disabled = false;
        setComponentsEnabled(true);
    }

    public bool isPlayerDisabled()
    {
        return _disabled;
    }

    /// <summary>
    /// Brings the player (or a ghost) back at the spawn position with full health; a ghost's AI
    /// starts its decisions afresh.
    /// </summary>
    public void respawnPlayer(Vector3 spawnPosition)
    {
        transform.position = spawnPosition;
        GetComponent<HealthHandler>().reset();
        TapToMove movement = GetComponent<TapToMove>();
        if (movement != null)
        {
            movement.stop(true);
        }
        GhostAI ghostAI = GetComponent<GhostAI>();
        if (ghostAI != null)
        {
            ghostAI.reset();
        }
        gameObject.SetActive(true);
    }

    /// <summary>Each other player of the level also has this player's own skills from now on.</summary>
    public void GiveSkillsToOtherTeammates()
    {
        PlayerSkillsData skills = GetComponent<PlayerSkillsData>();
        foreach (GameObject teammate in LevelController.Instance.getPlayers())
        {
            if (teammate != gameObject)
            {
                teammate.GetComponent<PlayerSkillsData>().takeSkillsOf(skills);
            }
        }
    }

    private void setComponentsEnabled(bool enabledState)
    {
        TapToMove movement = GetComponent<TapToMove>();
        if (movement != null)
        {
            movement.enabled = enabledState;
        }
        PlayerShootingHandler shooting = GetComponent<PlayerShootingHandler>();
        if (shooting != null)
        {
            shooting.enabled = enabledState;
        }
    }
}
