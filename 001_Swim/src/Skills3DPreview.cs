using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 3D preview of a skill card: the skill's model (a child of SkillModelsParent named after the
/// skill's id) and the three pioneer models a class skill is shown on, each with its robot.
/// </summary>
public class Skills3DPreview : MonoBehaviour
{
    /// <summary>
    /// One pioneer class's model: its animator (triggers named after skill ids play the skill) and
    /// the robot shown beside it for the robot skills.
    /// </summary>
    [Serializable]
    public class PioneerModel
    {
        public EPlayerClassType Type;
        public Animator Animator;
        public GameObject RobotObject;
    }

    public Transform SkillModelsParent;
    public PioneerModel[] PioneerModels;

    /// <summary>
    /// Shows the skill's model and hides the others; with animate its animation plays from the
    /// start.
    /// </summary>
    public void SetSkill(Skill skill, bool animate)
    {
        for (int i = 0; i < SkillModelsParent.childCount; i++)
        {
            Transform child = SkillModelsParent.GetChild(i);
            bool shown = skill != null && child.name == skill.Id;
            child.gameObject.SetActive(shown);
            Animation animation = child.GetComponent<Animation>();
            if (shown && animate && animation != null)
            {
                animation.Play();
            }
        }
    }

    /// <summary>
    /// The materials of the pioneer model's skinned meshes (shown or hidden), in hierarchy order.
    /// </summary>
    public Material[] GetPioneerModelSkinnedMeshRenderersMaterials(int i)
    {
        List<Material> materials = new List<Material>();
        foreach (SkinnedMeshRenderer meshRenderer in PioneerModels[i].Animator.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            materials.AddRange(meshRenderer.materials);
        }
        return materials.ToArray();
    }

    /// <summary>
    /// Turns on the renderers of the robots being shown.
    /// </summary>
    public void SetRobotMaterialsActive()
    {
        foreach (PioneerModel model in PioneerModels)
        {
            if (model.RobotObject != null && model.RobotObject.activeSelf)
            {
                foreach (Renderer robotRenderer in model.RobotObject.GetComponentsInChildren<Renderer>(true))
                {
                    robotRenderer.enabled = true;
                }
            }
        }
    }
}
