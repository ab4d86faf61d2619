/*
 * Switches a two-layer background between chapter materials. The first SetChapter call shows the
 * chapter on the back renderer at full alpha and hides the front. Later calls put the new chapter
 * on the front at alpha 0 and fade it in over 0.25 seconds, then move that material onto the back.
 */
using UnityEngine;

public class GalaxyBackground : MonoBehaviour
{
    public MeshRenderer MeshRendererBack;
    public MeshRenderer MeshRendererFront;

    /// <summary>
    /// -1 means nothing is shown yet and selects the first-call path.
    /// </summary>
    private int currentChapterNumber = -1;

    public void SetChapter(int chapterNumber)
    {
        GalaxyCampaign campaign = GameData.Instance.getCampaign();

        var meshRenderer = currentChapterNumber == -1 ? MeshRendererBack : MeshRendererFront;

        meshRenderer.enabled = true;
        meshRenderer.material = campaign.GetChapterBackgroundMaterial(chapterNumber);
        meshRenderer.material.SetTexture("_Palette1", campaign.GetChapterGradientTexture(chapterNumber));
        meshRenderer.material.SetFloat("_Alpha", currentChapterNumber == -1 ? 1f : 0f);

        // Queue 2000 draws the front after the back (1000), so the front fades in over it.
        MeshRendererFront.material.renderQueue = 2000;
        MeshRendererBack.material.renderQueue = 1000;

        if (currentChapterNumber != -1)
        {
            // iTween calls both callbacks by method name, passing 0 to 1 to the alpha setter.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0F, "to", 1F, "time", 0.25F, "easetype", iTween.EaseType.linear, "onupdate", "animateBackgroundAlpha", "oncomplete", "backgroundAlphaAnimationComplete"));
        }
        else
        {
            MeshRendererFront.enabled = false;
        }

        currentChapterNumber = chapterNumber;
    }

    private void animateBackgroundAlpha(float value)
    {
        MeshRendererFront.material.SetFloat("_Alpha", value);
    }

    private void backgroundAlphaAnimationComplete()
    {
        MeshRendererFront.enabled = false;
        // The back takes over the new chapter's material, already at alpha 1.
        MeshRendererBack.material = MeshRendererFront.material;
        MeshRendererBack.enabled = true;
    }
}
