/*
 * Holds, for each award name, a list of level values, reachable through the static Instance that
 * Awake sets; a lookup returns the first matching award's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
	// the values that each award's levels need
	public class CAwardLevelsHolder : MonoBehaviour
	{
		[Serializable]
		public class AwardLevels
		{
			public string ShortName; // the award object's name
			public List<int> Levels = new List<int>();
		}

		public static CAwardLevelsHolder Instance { get; private set; }

		public List<AwardLevels> Awards = new List<AwardLevels>();

		void Awake()
		{
			Instance = this;
		}

		public List<int> getLevelsByShortName(string name)
		{
			AwardLevels award = Awards.Find(a => a.ShortName == name);
			// An unknown name gets a new empty list each call, so changes to it are not kept.
			return award != null ? award.Levels : new List<int>();
		}
	}
}
