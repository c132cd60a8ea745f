using UnityEngine;

namespace game
{
	public static class GameController
	{
		// the level being played: 1..48, 1001.. for the collection
		public static int Current_level_number = 1;

		public static bool isMapCheats { get { return CommonIncludes.MAP_CHEATS_ON; } }
		public static bool isCollectorMode { get { return CommonIncludes.COLLECTION_MODE; } }
		public static bool isGamePlayCheats { get { return CommonIncludes.GAMEPLAY_CHEATS_ON; } }

		static bool isSystemCursor = false;

		public static void setSystemCursor(bool b)
		{
			isSystemCursor = b;
			if (b)
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		}

		// the game's cursor of that type (a texture of the same name), unless the system cursor is chosen
		public static void setCursor(CURSOR_TYPE type)
		{
			if (isSystemCursor)
				return;
			Cursor.SetCursor(Resources.Load<Texture2D>(type.ToString()), Vector2.zero, CursorMode.Auto);
		}
	}
}
