using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Runs in edit mode so the mask shows in the editor Scene and Game views.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Shadowmask")]
public class ShadowmaskScreen : ImageEffectBase
{		
	public Texture alphaTexture;
	
	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// The texture is reassigned every frame so swapping alphaTexture takes effect immediately.
		material.SetTexture("_AlphaTex", alphaTexture);
		
		Graphics.Blit (source, destination, material);
	}
}
