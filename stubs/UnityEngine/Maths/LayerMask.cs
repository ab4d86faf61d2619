// Stand-in for Unity's LayerMask API, written from this project's calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Layer names by number (0..31), as a project's tag-and-layer settings would hold them.
        // Unity's built-in layers are set; the host names the project's own with SetLayerName.
        private static readonly string[] LayerNames = DefaultLayerNames();

        private static string[] DefaultLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        // The number of the layer with that name, or -1 when no layer has it.
        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
                return -1;
            for (int i = 0; i < LayerNames.Length; i++)
            {
                if (LayerNames[i] == layerName)
                    return i;
            }
            return -1;
        }

        // Host API (not Unity's): names a layer, as the project's settings would. null clears it.
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 0 || layer >= LayerNames.Length)
                throw new ArgumentOutOfRangeException("layer", "Layer numbers are 0 to 31.");
            LayerNames[layer] = layerName;
        }
    }
}
