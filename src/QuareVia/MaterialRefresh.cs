using UnityEngine;
using UnityEngine.UI;

namespace QuareVia {
/// <summary>
/// UI image compatibility refresh to apply source material keywords.
/// </summary>
public class MaterialRefresh
    : MonoBehaviour
    , IMaterialModifier {

    Material m_sourceMaterial;

    /// <summary>Initialize with whole game UI shader.</summary>
    public void Initialize(
        Material sourceMaterial
    ) {
        m_sourceMaterial = sourceMaterial;
    }

    /// <summary>Return modified shader match to the whole game UI material.</summary>
    public Material GetModifiedMaterial(
        Material baseMaterial
    ) {
        // Without a source material the base material is returned unchanged.
        if (m_sourceMaterial != null) {
            // Copies only shader keywords, applied to whichever material the UI graphic supplies.
            baseMaterial.shaderKeywords =
                m_sourceMaterial.shaderKeywords;
        }
        return baseMaterial;
    }
}

}
