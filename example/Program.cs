// The start of the program: it does the engine's part. It registers the scenes, loads the main menu
// and passes on the player's input, one command a line, until the input ends or the game quits.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	public static class Program
	{
		public static int Main()
		{
			Scenes.Register();
			Host.Start(Scenes.MainMenu);
			Host.Step();
			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
				Console.Write(Run(line));
			Host.Shutdown();
			return 0;
		}

		/// One command; answers what it prints.
		public static string Run(string line)
		{
			string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return string.Empty;
			string argument = words.Length > 1 ? words[1] : string.Empty;
			string rest = words.Length > 2 ? words[2] : string.Empty;
			if (words[0] == "show") return Show();
			if (words[0] == "step") { if (!int.TryParse(argument, out int frames)) return "no number of frames " + argument + "\n"; Host.Step(frames); return string.Empty; }
			if (words[0] == "load") { SceneManager.LoadScene(argument); Host.Step(2); return string.Empty; } // built, then started
			if (words[0] == "key") { if (!Enum.TryParse(argument, out KeyCode key)) return "no key " + argument + "\n"; Host.Press(key); Host.Step(); return string.Empty; }
			GameObject target = Find(argument);
			if (target == null) return "no object " + argument + "\n";
			try { if (!Act(words[0], target, rest)) return "unknown command " + words[0] + "\n"; }
			catch (Exception e) { Debug.LogException(e); } // as Unity's event system logs a handler's exception
			Host.Step();
			return string.Empty;
		}

		static bool Act(string command, GameObject target, string rest)
		{
			switch (command)
			{
				case "click": Host.Click(target, 0); break;
				case "rclick": Host.Click(target, 1); break;
				case "hover":
					Host.Hover(target, true);
					target.GetComponent<UnityEngine.EventSystems.EventTrigger>()?.OnPointerEnter(null); // pointer data that no handler reads
					break;
				case "leave":
					Host.Hover(target, false);
					target.GetComponent<UnityEngine.EventSystems.EventTrigger>()?.OnPointerExit(null);
					break;
				case "press": Usable<Button>(target)?.onClick.Invoke(); break;
				case "toggle": if (Usable<Toggle>(target) is Toggle toggle) toggle.isOn = !toggle.isOn; break;
				case "slide": if (Usable<Slider>(target) is Slider slider) slider.value = float.Parse(rest, CultureInfo.InvariantCulture); break;
				case "type": if (Usable<InputField>(target) is InputField field) Host.TypeText(field, rest); break;
				default: return false;
			}
			return true;
		}

		// the object's control, if the player can use it: shown and interactable
		static T Usable<T>(GameObject target) where T : Selectable
		{
			T control = target.GetComponent<T>();
			if (control != null && control.IsActive() && control.IsInteractable()) return control;
			Console.Write(target.name + " is not an interactable " + typeof(T).Name.ToLowerInvariant() + "\n");
			return null;
		}

		/// An object by its path from a root ("Canvas/Panel/OK"), active or not.
		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/', 2);
			foreach (GameObject root in Host.Roots().OrderBy(r => r.activeInHierarchy ? 0 : 1))
			{
				if (root.name != parts[0]) continue;
				Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
				if (found != null) return found.gameObject;
			}
			return null;
		}

		/// The screen: the active objects with their texts, images and states.
		public static string Show()
		{
			StringBuilder sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
			sb.Append("cursor ").Append(Cursor.current ? Cursor.current.name : "system").Append('\n');
			// the level's counters, as the level's display shows them
			if (game.CLevelController.Instance)
				sb.Append("resources:").Append(string.Concat(game.ResourceList.BaseResources.Select(r => " " + r.name + " " + game.CLevelController.Instance.getInventoryObjectCount(r)))).Append('\n');
			foreach (GameObject root in Host.Roots()) Show(root, 0, sb);
			return sb.ToString();
		}

		static void Show(GameObject g, int depth, StringBuilder sb)
		{
			if (!g.activeInHierarchy) return;
			sb.Append(new string(' ', depth * 2)).Append(g.name);
			if (depth == 0) sb.Append(" @").Append(((Vector2)g.transform.position).ToString());
			else if (g.transform.position.z != g.transform.parent.position.z) // a picture before or behind its parent
				sb.Append(" z=").Append(g.transform.position.z.ToString(CultureInfo.InvariantCulture));
			foreach (Component c in g.GetComponents<Component>())
			{
				if (c is Text t && t.enabled) sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"').Append(Tint(t));
				else if (c is Image i && i.enabled && (i.sprite || i.fillAmount < 1 || i.color != Color.white))
					sb.Append(" [").Append(i.sprite ? i.sprite.name : "-").Append(i.fillAmount < 1 ? " " + i.fillAmount.ToString("F2", CultureInfo.InvariantCulture) : "").Append(']').Append(Tint(i));
				else if (c is Animator m && m.isActiveAndEnabled && m.runtimeAnimatorController != null && !(g.GetComponent<Renderer>() is Renderer r && !r.enabled))
					sb.Append(" :").Append(Host.AnimatorState(m)); // what it plays, where it is seen
				else if (c is SpriteRenderer s && s.enabled) sb.Append(" (").Append(s.sprite ? s.sprite.name : "-").Append(')');
				else if (c is Button b) sb.Append(b.interactable ? " <button>" : " <button off>");
				else if (c is Toggle o) sb.Append(o.isOn ? " [x]" : " [ ]");
				else if (c is Slider l) sb.Append(" <").Append(l.value.ToString("F2", CultureInfo.InvariantCulture)).Append('>');
				else if (c is InputField f) sb.Append(" {").Append(f.text).Append('}');
				else if (c is AudioSource a && a.isPlaying) sb.Append(" ~").Append(a.clip.name);
			}
			sb.Append('\n');
			foreach (Transform child in g.transform) Show(child.gameObject, depth + 1, sb);
		}

		// a text's or a picture's colour, where it is not white
		static string Tint(Graphic g) => g.color == Color.white ? string.Empty
			: " #" + string.Concat(new[] { g.color.r, g.color.g, g.color.b, g.color.a }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
	}
}
