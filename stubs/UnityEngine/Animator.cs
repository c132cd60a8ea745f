// Stand-in for the Unity engine (not Unity's code): the Animator as a controller of named states with
// their lengths and StateMachineBehaviours, and transitions from a state or from any state on a trigger,
// an int parameter or the state's end, written from Unity's public documentation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name, layerName;
		public int shortNameHash { get; internal set; }
		public int fullPathHash { get; internal set; }
		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) => name == this.name || name == layerName + "." + this.name;
	}

	public class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		/// <summary>
		/// Only enter and update are called in this stub; Unity also calls OnStateExit, OnStateMove
		/// and OnStateIK.
		/// </summary>
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	/// THE HOST'S PART: the controller asset that Unity's editor would make, built by the scene's data.
	/// The first state of a layer is its default state; layer 0 is "Base".
	public class RuntimeAnimatorController : Object
	{
		internal class State { public string name; public float length; public StateMachineBehaviour[] behaviours; }
		internal class Transition { public string from, to, parameter; public int value; public bool onTrigger, onEnd; }
		internal class Layer { public string name; public List<State> states = new List<State>(); public List<Transition> transitions = new List<Transition>(); }
		internal readonly List<Layer> layers = new List<Layer> { new Layer { name = "Base" } };

		public void AddLayer(string layerName) => layers.Add(new Layer { name = layerName });
		public void AddState(string state, float length, int layer = 0, params StateMachineBehaviour[] behaviours) =>
			layers[layer].states.Add(new State { name = state, length = length, behaviours = behaviours });
		/// from null: from any state
		public void AddTrigger(string from, string to, string trigger, int layer = 0) =>
			layers[layer].transitions.Add(new Transition { from = from, to = to, parameter = trigger, onTrigger = true });
		/// <summary>
		/// Only equality is modelled in this stub; Unity's int conditions also offer Greater, Less
		/// and NotEqual, and a transition may need several conditions.
		/// </summary>
		public void AddCondition(string from, string to, string intParameter, int equals, int layer = 0) =>
			layers[layer].transitions.Add(new Transition { from = from, to = to, parameter = intParameter, value = equals });
		public void AddExit(string from, string to, int layer = 0) =>
			layers[layer].transitions.Add(new Transition { from = from, to = to, onEnd = true });
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;
		readonly HashSet<int> triggers = new HashSet<int>();
		readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		RuntimeAnimatorController.State[] current;
		float[] times;
		string[] pendingPlay;
		Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> behaviours;

		// a stable hash (FNV-1a)
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			return (int)h;
		}

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => triggers.Add(id);
		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
		public void ResetTrigger(int id) => triggers.Remove(id);
		public void SetInteger(string name, int value) => ints[StringToHash(name)] = value;
		public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
		public float GetFloat(string name) => floats.TryGetValue(StringToHash(name), out float v) ? v : 0;

		/// takes effect at the animator's next update
		public void Play(string stateName, int layer = -1)
		{
			if (!Init()) return;
			// Layer -1 is treated as layer 0 here, whereas in Unity it plays the first state of
			// that name found in any layer.
			pendingPlay[Math.Max(layer, 0)] = stateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (!Init() || layerIndex >= current.Length || current[layerIndex] == null) return default;
			return Info(layerIndex);
		}

		AnimatorStateInfo Info(int layer)
		{
			RuntimeAnimatorController.State s = current[layer];
			string layerName = runtimeAnimatorController.layers[layer].name;
			return new AnimatorStateInfo
			{
				name = s.name, layerName = layerName, shortNameHash = StringToHash(s.name),
				fullPathHash = StringToHash(layerName + "." + s.name), length = s.length,
				normalizedTime = s.length > 0 ? times[layer] / s.length : 1
			};
		}

		bool Init()
		{
			if (runtimeAnimatorController == null) return false;
			if (current != null) return true;
			int n = runtimeAnimatorController.layers.Count;
			current = new RuntimeAnimatorController.State[n];
			times = new float[n];
			pendingPlay = new string[n];
			behaviours = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
			foreach (RuntimeAnimatorController.Layer l in runtimeAnimatorController.layers)
				foreach (RuntimeAnimatorController.State s in l.states)
					behaviours[s] = s.behaviours.Select(b => (StateMachineBehaviour)Host.CloneAsset(b)).ToArray();
			for (int i = 0; i < n; i++) Enter(i, runtimeAnimatorController.layers[i].states.FirstOrDefault());
			return true;
		}

		void Enter(int layer, RuntimeAnimatorController.State state)
		{
			current[layer] = state;
			times[layer] = 0;
			if (state == null) return;
			foreach (StateMachineBehaviour b in behaviours[state]) b.OnStateEnter(this, Info(layer), layer);
		}

		internal void Tick(float deltaTime)
		{
			if (!Init()) return;
			for (int layer = 0; layer < current.Length; layer++)
			{
				RuntimeAnimatorController.Layer l = runtimeAnimatorController.layers[layer];
				if (pendingPlay[layer] != null)
				{
					RuntimeAnimatorController.State s = l.states.Find(x => x.name == pendingPlay[layer]);
					pendingPlay[layer] = null;
					if (s == null) Debug.LogWarning("Animator.GotoState: State could not be found");
					else Enter(layer, s);
				}
				if (current[layer] == null) continue;
				times[layer] += deltaTime;
				// from any state: a trigger may go to the state itself (it is used up), a condition may not
				RuntimeAnimatorController.Transition t = l.transitions.Where(x => x.from == null && (x.onTrigger || x.to != current[layer].name))
					.Concat(l.transitions.Where(x => x.from == current[layer].name)).FirstOrDefault(x => Holds(x, layer));
				if (t != null)
				{
					if (t.onTrigger) triggers.Remove(StringToHash(t.parameter));
					// The state changes at once, with no blend, while Unity's transitions can have
					// a duration over which both states play.
					Enter(layer, l.states.Find(x => x.name == t.to));
				}
				if (current[layer] != null)
					foreach (StateMachineBehaviour b in behaviours[current[layer]]) b.OnStateUpdate(this, Info(layer), layer);
			}
		}

		bool Holds(RuntimeAnimatorController.Transition t, int layer)
		{
			if (t.onEnd) return times[layer] >= current[layer].length;
			if (t.onTrigger) return triggers.Contains(StringToHash(t.parameter));
			return ints.TryGetValue(StringToHash(t.parameter), out int v) && v == t.value;
		}
	}
}
