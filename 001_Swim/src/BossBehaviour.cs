using UnityEngine;

/// <summary>
/// Runs a boss's actions from its fight config: picks one of its action containers at random, runs
/// its actions in order against the nearest player, each after the previous one has ended, and then
/// picks again.
/// </summary>
public class BossBehaviour : MonoBehaviour
{
    public BossFightConfig BossFightConfig;

    private BossActionContainer _container;
    private int _actionIndex;
    private BossAction _currentAction;
    private bool _startNext;

    private void Start()
    {
        foreach (BossActionContainer container in BossFightConfig.ActionContainers)
        {
            foreach (BossAction action in container.Actions)
            {
                action.Initialize();
            }
        }
        _startNext = true;
    }

    // The next action starts on the frame after the last one ended, so actions that end at once
    // do not start each other without end.
    private void Update()
    {
        if (!_startNext)
        {
            return;
        }

        GameObject target = findTarget();
        if (target == null)
        {
            return;
        }

        if (_container == null || _actionIndex >= _container.Actions.Count)
        {
            _container = BossFightConfig.ActionContainers[Random.Range(0, BossFightConfig.ActionContainers.Count)];
            _actionIndex = 0;
        }

        _startNext = false;
        _currentAction = _container.Actions[_actionIndex];
        _actionIndex++;
        _currentAction.ActionEnded = onActionEnded;
        _currentAction.StartAction(gameObject, target);
    }

    private void onActionEnded(BossAction action)
    {
        if (action == _currentAction)
        {
            _startNext = true;
        }
    }

    private GameObject findTarget()
    {
        GameObject closest = null;
        float closestDistance = float.MaxValue;
        foreach (GameObject player in LevelController.Instance.getPlayers())
        {
            if (player == null || !player.activeInHierarchy)
            {
                continue;
            }
            float distance = Vector3.Distance(transform.position, player.transform.position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = player;
            }
        }
        return closest;
    }

    // A boss that dies or is put back in its pool stops what it was doing; enabled again, it starts
    // the rest of its actions. When the level itself is gone, its coroutines went with it.
    private void OnDisable()
    {
        if (_currentAction != null && LevelController.Instance != null)
        {
            _currentAction.StopAction();
            _currentAction = null;
            _startNext = true;
        }
    }
}
