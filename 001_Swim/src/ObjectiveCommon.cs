/*
 * Supplies the shared time multiplier for objectives. It returns 1.2 when the player's robot
 * exists, the player has the robot light skill and the robot is within range of the objective, and
 * 1 otherwise.
 */
using UnityEngine;

public abstract class ObjectiveCommon : MonoBehaviour {
    PlayerSkillsData _skillsData;
    PioneerSkills skills;
    bool variablesInitialized = false;

    public float ObjectiveTimeRobotCompletionBoost(Vector3 objectivePosition, float radius) {
        // Player skill data is looked up on the first call and cached.
        if (!variablesInitialized) {
            _skillsData = LevelController.Instance.player.GetComponent<PlayerSkillsData>();
            skills = GameData.Instance.getSkills();
            variablesInitialized = true;
        }
        if (LevelController.Instance.PlayerRobot != null && skills != null && _skillsData != null) {
            if (_skillsData.HaveSkill(skills.RobotSkillLight.Id)) {
                // Compared with sqrMagnitude, so radius must be passed in already squared.
                if ((LevelController.Instance.PlayerRobot.transform.position - objectivePosition).sqrMagnitude <=
                    radius) {
                        return 1.2f;
                }
            }
        }
        return 1f;
    }
}
