// Stand-in for Unity's EventSystems: the UI behaviour base and pointer event data (no real input).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public abstract class AbstractEventData { }

	public class BaseEventData : AbstractEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 delta { get; set; }
	}
}
