/*
 * Copies the hair image's rendered material and switches its stencil test to NotEqual. It also
 * clears maskable so the UI mask system leaves that test alone, which shows the hair outside the
 * mask area rather than inside it.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UIElements;

public class HairUIMaskInverse : MonoBehaviour
{
    private Material _uiMaterial;
    private UnityEngine.UI.Image hairImage;
    void Start()
    {
        hairImage = gameObject.GetComponent<UnityEngine.UI.Image>();
        _uiMaterial = new Material(hairImage.materialForRendering);
        _uiMaterial.SetInt("_StencilComp", (int)CompareFunction.NotEqual);
        hairImage.maskable = false;
        hairImage.material = _uiMaterial;
    }
}
