using UnityEngine;

namespace MIVEFEN.AssetBundles
{
    /// <summary>
    /// A component used on Asset Bundle Prefab for reconnecting shader references after they were unloaded.
    /// Is used only for Non-standard shaders.
    /// </summary>
    public class AssetBundleShaderConnector : MonoBehaviour
    {
        [System.Serializable]
        public class MaterialShaderPair
        {
            public Material material;
            public string shaderName;
        }

        public MaterialShaderPair[] pairs;

        void Start()
        {
            foreach (var pair in pairs)
            {
                // Shader.Find returns null when no shader has that name.
                pair.material.shader = Shader.Find(pair.shaderName);
            }
        }

    }
}
