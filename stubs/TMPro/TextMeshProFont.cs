// Stand-in for TextMesh Pro's font asset (TMPro.TextMeshProFont) and its glyph data types.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro {
	public class TextMeshProFont : ScriptableObject {
		public FaceInfo fontInfo = new FaceInfo();
		public Dictionary<int, GlyphInfo> characterDictionary = new Dictionary<int, GlyphInfo>();
		public KerningTable kerningInfo = new KerningTable();
		// A font from a bundle carries no texture data: a blank atlas.
		public Texture2D atlas = new Texture2D(1, 1);
		public Material material;
		public float NormalStyle = 0f;
		public float BoldStyle = 0.75f;

		List<GlyphInfo> glyphInfoList = new List<GlyphInfo>();

		public void AddFaceInfo (FaceInfo faceInfo) {
			fontInfo = faceInfo;
		}

		public void AddGlyphInfo (GlyphInfo[] glyphInfo) {
			glyphInfoList = new List<GlyphInfo>(glyphInfo);
		}

		public void AddKerningInfo (KerningTable kerningTable) {
			kerningInfo = kerningTable;
		}

		// Rebuilds the character lookup from the glyphs added.
		public void ReadFontDefinition () {
			characterDictionary = new Dictionary<int, GlyphInfo>();
			foreach (GlyphInfo glyph in glyphInfoList) {
				characterDictionary[glyph.id] = glyph;
			}
		}
	}

	[System.Serializable]
	public class FaceInfo {
	}

	[System.Serializable]
	public class GlyphInfo {
		public int id;
	}

	[System.Serializable]
	public class KerningTable {
	}
}
