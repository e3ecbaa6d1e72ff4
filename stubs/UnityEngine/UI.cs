// Stand-in for Unity's UI components (UnityEngine.UI), which hold state only, and for the
// UnityEngine.Events namespace the scripts import. Unity is not on these machines; this keeps only
// the members the game's scripts call.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
	}

	public class InputField : Selectable
	{
		public string text = "";
	}
}

namespace UnityEngine.Events
{
	// Only the namespace is imported by the scripts.
	internal class Placeholder
	{
	}
}
