// Stand-in for Unity UI graphics (UnityEngine.UI): Graphic, Text and Image hold what the game writes; nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Filled }

		public Sprite sprite;
		public Type type = Type.Simple;
		public float fillAmount = 1.0f;
	}
}
