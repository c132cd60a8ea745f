/*
 * Keeps a serializable user profile: a name, a difficulty and a string-to-int property table
 * seeded with volume, cursor and hint defaults. Flags are stored as 0 or 1 in that same table.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	[System.Serializable]
	public class XmlSerializableDictionaryStringInt : XmlSerializableDictionary<string, int>
	{
		public  XmlSerializableDictionaryStringInt ()
		{
		}
	}

    [System.Serializable]
    public class CUserProfile
    {
        public string User_name = "player";

        public DIFFICULTY_NAMES Difficulty;
		public XmlSerializableDictionaryStringInt propertyDictionary = new XmlSerializableDictionaryStringInt();

        public CUserProfile()
        {
			propertyDictionary["sound_volume"] = 100;
			propertyDictionary["music_volume"] = 100;
			propertyDictionary["isSystemCursor"] = 0;
			propertyDictionary["isShowHint"] = 1;
        }

        /// <summary>
        /// A name that is not in the table reads as 0, so an unset flag reads as off.
        /// </summary>
        public int getProperty(string _name)
        {

            if (!propertyDictionary.ContainsKey(_name))
            {
                return 0;
            }
            return propertyDictionary[_name];

        }

        public void setProperty(string _name, int _value)
        {
            // Removing first lets Add store a new value for a name that already exists.
            propertyDictionary.Remove(_name);
            propertyDictionary.Add(_name, _value);
        }


        public void showValues()
        {
            foreach (var item in propertyDictionary)
            {
                Debug.Log(": " + item.Key + "   " + item.Value);
            }
        }

        /// <summary>
        /// Afterwards every getProperty returns 0, including the seeded volumes, until values are
        /// set again.
        /// </summary>
        public void removeAllProperty()
        {
            propertyDictionary.Clear();
        }
    }
}
