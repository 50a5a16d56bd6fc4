using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[RequireComponent(typeof(Camera))]
	[AddComponentMenu("")]
	public class ImageEffectBase : MonoBehaviour
	{
		/// Provides a shader property that is set in the inspector
		/// and a material instantiated from the shader
		public Shader shader;
		private Material m_Material;

		protected virtual void Start()
		{
			// Disable if we don't support image effects
			if (!SystemInfo.supportsImageEffects)
			{
				// Return early, so the shader check is skipped once effects are unsupported.
				enabled = false;
				return;
			}

			// Disable the image effect if the shader can't
			// run on the users graphics card
			if (!shader || !shader.isSupported)
				enabled = false;
		}

		protected Material material
		{
			get
			{
				// Created on first access, hidden and not saved. OnDisable destroys it, and the
				// next access builds a fresh one.
				if (m_Material == null)
				{
					m_Material = new Material(shader);
					m_Material.hideFlags = HideFlags.HideAndDontSave;
				}
				return m_Material;
			}
		}

		protected virtual void OnDisable()
		{
			if (m_Material)
			{
				DestroyImmediate(m_Material);
			}
		}
	}
}
