// Stand-in for the Unity engine: UI and TextMeshPro.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		[field: SerializeField] public virtual Color color { get; set; } = Color.white;
	}

	public class CanvasScaler : MonoBehaviour
	{
		/// <summary>
		/// Zero by default, unlike Unity's 800 by 600.
		/// </summary>
		[field: SerializeField] public Vector2 referenceResolution { get; set; }
	}
}

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		[field: SerializeField] public virtual string text { get; set; }
	}
}
