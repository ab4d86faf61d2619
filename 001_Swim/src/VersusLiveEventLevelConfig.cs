/*
 * A separate asset type for versus event level configs, with no added members.
 */
using UnityEngine;
using System;

[Serializable]
[CreateAssetMenu(fileName = "VersusEventLevelConfig", menuName = "Config/Multi/VersusEventLevelConfig")]
public class VersusLiveEventLevelConfig : LiveEventLevelConfig
{

}
