/*
 * Keeps at most one loaded profile and writes it to a file named after its user. It then stores a
 * SHA-256 of the written bytes under a per-name PlayerPrefs key. readProfile checks that hash
 * before parsing. loadProfile uses it and takes the profile only on success, while checkProfile
 * uses it only to report. Getters fall back to a default profile when none is loaded, and setters
 * then do nothing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;

namespace game
{
	// the players' profiles: a CUserProfile in an XML file under Application.persistentDataPath,
	// with the hash of the file kept in PlayerPrefs, so that a changed file is found
	public static class CProfileManager
	{
		static CUserProfile currentProfile = null;
		static readonly CUserProfile defaultProfile = new CUserProfile();
		static readonly XmlSerializer serializer = new XmlSerializer(typeof(CUserProfile));

		/// <summary>
		/// Getters read through this, so they never meet null; each setter checks currentProfile
		/// itself, so nothing here writes to defaultProfile.
		/// </summary>
		static CUserProfile Profile { get { return currentProfile ?? defaultProfile; } }

		static string profilePath(string name)
		{
			return Path.Combine(Application.persistentDataPath, name + ".xml");
		}

		static string hashKey(string name)
		{
			return "profile_hash_" + name;
		}

		static string fileHash(string path)
		{
			using (SHA256 sha = SHA256.Create())
			{
				// Base64 of the 32-byte digest, 44 characters, taken over the whole file read into
				// memory.
				return Convert.ToBase64String(sha.ComputeHash(File.ReadAllBytes(path)));
			}
		}

		static READ_PROFILE_RESULT readProfile(string name, out CUserProfile profile)
		{
			profile = null;
			string path = profilePath(name);
			if (!File.Exists(path))
				return READ_PROFILE_RESULT.FILE_NOT_FOUND;
			// The hash is compared before parsing, so an edited file is reported without being
			// deserialized.
			if (GetString(hashKey(name), string.Empty) != fileHash(path))
				return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
			try
			{
				using (StreamReader reader = new StreamReader(path))
				{
					profile = (CUserProfile)serializer.Deserialize(reader);
				}
			}
			catch (InvalidOperationException)
			{
				// A file whose hash matches but whose XML the serializer rejects is reported as a
				// mismatch too; I/O errors are not caught here.
				return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
			}
			return READ_PROFILE_RESULT.SUCCESS;
		}

		public static void createProfile(string name)
		{
			currentProfile = new CUserProfile();
			currentProfile.User_name = name;
			saveProfile();
		}

		public static READ_PROFILE_RESULT loadProfile(string name)
		{
			CUserProfile profile;
			READ_PROFILE_RESULT result = readProfile(name, out profile);
			// On any failure the profile loaded before stays current.
			if (result == READ_PROFILE_RESULT.SUCCESS)
				currentProfile = profile;
			return result;
		}

		public static int checkProfile(string name)
		{
			CUserProfile profile;
			// Runs the same checks as loadProfile without changing the current profile; the number
			// is the enum's value: 0 success, 1 not found, 2 mismatch.
			return (int)readProfile(name, out profile);
		}

		public static void deleteProfile(string name)
		{
			if (File.Exists(profilePath(name)))
				File.Delete(profilePath(name));
			// The key is removed even where no file existed; PlayerPrefs are not saved here.
			DeleteKey(hashKey(name));
			if (currentProfile != null && currentProfile.User_name == name)
				currentProfile = null;
		}

		public static void saveProfile()
		{
			if (currentProfile != null)
			{
				string path = profilePath(currentProfile.User_name);
				using (StreamWriter writer = new StreamWriter(path))
				{
					serializer.Serialize(writer, currentProfile);
				}
				// The hash is taken after the writer is disposed, so it covers the flushed file;
				// taken earlier, it would hash the old bytes and the next load would fail.
				SetString(hashKey(currentProfile.User_name), fileHash(path));
			}
			// Runs even with no profile, which writes other pending PlayerPrefs changes such as
			// deleteProfile's.
			PlayerPrefs.Save();
		}

		public static bool isExist()
		{
			return currentProfile != null;
		}

		public static string getCurrentProfileName()
		{
			return currentProfile != null ? currentProfile.User_name : string.Empty;
		}

		public static DIFFICULTY_NAMES CurrentProfileDifficulty
		{
			get { return Profile.Difficulty; }
			set { if (currentProfile != null) currentProfile.Difficulty = value; }
		}

		public static int getProperty(string name)
		{
			return Profile.getProperty(name);
		}

		public static int getCommonProperty(string name)
		{
			return Profile.getProperty(name);
		}

		public static void setCommonProperty(string name, int value)
		{
			if (currentProfile != null)
				currentProfile.setProperty(name, value);
		}

		public static string GetString(string key, string defaultValue)
		{
			return PlayerPrefs.GetString(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}
	}
}
