using UnityEngine;

namespace game
{
	// the tools in the worker's hands (the children): hidden, so that the next animation begins with none shown
	public class ToolsActivator : MonoBehaviour
	{
		public void SetReady()
		{
			foreach (Transform tool in transform)
				tool.gameObject.SetActive(false);
		}
	}
}
