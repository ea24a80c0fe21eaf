/*
 * Image effect that passes the whole camera image through a material each frame, telling the
 * shader whether it is on and where the mouse is in viewport coordinates from 0 to 1.
 */
using UnityEngine;

public class Magnify : MonoBehaviour {

    public Material EffectMaterial;
    public Shader shade;
    public bool show;

    private void OnRenderImage(RenderTexture src, RenderTexture dst) {
        if (!EffectMaterial)
            EffectMaterial = new Material(shade);
        if (show) {
            EffectMaterial.SetInt("_Enabled", 1);
        }
        else {
            EffectMaterial.SetInt("_Enabled", 0);
        }
        EffectMaterial.SetFloat("_X", Camera.main.ScreenToViewportPoint(Input.mousePosition).x);
        EffectMaterial.SetFloat("_Y", Camera.main.ScreenToViewportPoint(Input.mousePosition).y);
        Graphics.Blit(src, dst, EffectMaterial);
    }

}
