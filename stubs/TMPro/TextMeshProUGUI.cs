// Stand-in for TextMesh Pro's UI text component (TMPro.TextMeshProUGUI); nothing is drawn.
using UnityEngine.UI;

namespace TMPro {
	public class TextMeshProUGUI : Graphic {
		public string text;
		public TextMeshProFont font;
		public float fontSize = 36f;
	}
}
