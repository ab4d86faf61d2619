using UnityEngine;

/// <summary>The player's pioneer class and the model shown for it.</summary>
public class PlayerLevelupHandler : MonoBehaviour
{
    /// <summary>One model per class, indexed by EPlayerClassType.</summary>
    public GameObject[] pioneerModels;

    private bool _classSet;
    private EPlayerClassType _classType;

    /// <summary>Shows the model of the given class (a ghost's); the local player has the equipped class.</summary>
    public void SpawnPioneerModel(EPlayerClassType playerClass)
    {
        _classType = playerClass;
        _classSet = true;
        if (pioneerModels != null)
        {
            for (int i = 0; i < pioneerModels.Length; i++)
            {
                if (pioneerModels[i] != null)
                {
                    pioneerModels[i].SetActive(i == (int)playerClass);
                }
            }
        }
    }

    public EPlayerClassType GetClassType()
    {
        if (_classSet)
        {
            return _classType;
        }
        return (EPlayerClassType)GameData.Instance.GetPioneerClassEquipped();
    }
}
