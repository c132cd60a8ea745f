// Stand-in for the Unity engine (not Unity's code): immediate-mode GUI, which nothing draws here.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void Label(string text) { }
	}
}
