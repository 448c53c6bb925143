// Stand-in for TextMesh Pro's shader property ids (TMPro.ShaderUtilities) and event hub (TMPro.TMPro_EventManager).
using System;

namespace TMPro {
	public static class ShaderUtilities {
		public static int ID_MainTex;
		public static int ID_TextureWidth;
		public static int ID_TextureHeight;
		public static int ID_WeightNormal;
		public static int ID_WeightBold;
		public static int ID_GradientScale;

		/// <summary>
		/// These ids are fixed numbers here, whereas TextMesh Pro gets them from
		/// Shader.PropertyToID.
		/// </summary>
		public static void GetShaderPropertyIDs () {
			ID_MainTex = 1;
			ID_TextureWidth = 2;
			ID_TextureHeight = 3;
			ID_WeightNormal = 4;
			ID_WeightBold = 5;
			ID_GradientScale = 6;
		}
	}

	public static class TMPro_EventManager {
		public static event Action<bool, TextMeshProFont> FONT_PROPERTY_EVENT;

		public static void ON_FONT_PROPERTY_CHANGED (bool isChanged, TextMeshProFont font) {
			if (FONT_PROPERTY_EVENT != null) {
				FONT_PROPERTY_EVENT(isChanged, font);
			}
		}
	}
}
