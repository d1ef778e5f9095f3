// Stand-in for the game engine's UI system (UnityEngine.UI). The project's files import the namespace
// but use none of its types; Graphic, the base of its visual components, keeps the namespace present.
namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
	}
}
