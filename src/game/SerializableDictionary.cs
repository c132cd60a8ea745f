/*
 * Stores counts of game resources, keyed by sprite, in a dictionary that Unity can serialize.
 * SerializableDictionary copies its pairs into two parallel lists before serialization and
 * rebuilds itself from them afterward. ResourceList adds an int[] form, indexed by position in the
 * static BaseResources array. It also provides arithmetic, clamping and comparison, and each of
 * these returns a new list built through Copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game {
    [System.Serializable()]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver {
        // save the dictionary to lists
        [SerializeField]
        List<TKey> keys = new List<TKey>();
        [SerializeField]
        List<TValue> values = new List<TValue>();

        public SerializableDictionary(int length) : base(length) { }

        /// <summary>
        /// The keys and values lists are rebuilt from scratch each time, so index i in both lists
        /// always describes the same pair.
        /// </summary>
        public void OnBeforeSerialize() {
            keys.Clear();
            values.Clear();
            foreach (KeyValuePair<TKey, TValue> pair in this) {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        public void OnAfterDeserialize() {
            Clear();

            // Lists of unequal length mean one side failed to serialize, and pairing them by index
            // would be wrong.
            if (keys.Count != values.Count) {
                throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));
            }

            // Null keys are dropped. When a key repeats, the first value is kept.
            for (int i = 0; i < keys.Count; i++)
                if (keys[i] != null && !ContainsKey(keys[i]))
                    Add(keys[i], values[i]);
        }

        void OnGUI() {
            foreach (KeyValuePair<TKey, TValue> pair in this) {
                GUILayout.Label("Key: " + pair.Key + " value: " + pair.Value); 
            }
        }
    }

    [System.Serializable()]
    public class ResourceList : SerializableDictionary<Sprite, int> {
        /// <summary>
        /// Fixed order of the base resources. Element i of any int[] passed to this class is the
        /// amount for BaseResources[i].
        /// </summary>
        public static Sprite[] BaseResources = new Sprite[5];

        public ResourceList() : base(BaseResources.Length) { 
        }

        /// <summary>
        /// Every base sprite is first entered with 0, so those keys exist even when their amount in
        /// res is zero.
        /// </summary>
        public ResourceList(int[] res) : this() {
            foreach (var sprite in BaseResources) {
                base[sprite]=0;
            }
            AddBaseResource(res);
        }

        /// <summary>
        /// Reads never throw. A null or destroyed sprite, or a missing key, gives 0. Methods inside
        /// the class use base[...] to reach the stored values directly.
        /// </summary>
        public int this[Sprite key] {
            get {
                if (key) { 
                    if (ContainsKey(key))
                        return base[key];
                }
                return 0;
            }
            set {
                base[key] = value;
            }
        }

        public void AddResourceList(ResourceList resourceList) {
            if (null == resourceList) return;
            foreach (var key in resourceList.Keys) {
                if (ContainsKey(key))
                    base[key] += resourceList[key];
                else
                    base[key] = resourceList[key];
            }
        }

        public void AddBaseResource(int[] res) {
            // Only the shorter of the two lengths is used, so extra amounts are ignored. Zero
            // amounts create no key: {3,0,2} adds 3 to sprite 0 and 2 to sprite 2.
            int length = (res.Length <= BaseResources.Length) ? res.Length : BaseResources.Length;
            for (int i = 0; i < length; i++) {
                var sprite = BaseResources[i];
                if (res[i] != 0) {
                    if (ContainsKey(sprite))
                        base[sprite] += res[i];
                    else
                        base[sprite] = res[i];
                }
            }
        }

        /// <summary>
        /// A key missing here becomes the negated amount, so results can go below zero.
        /// </summary>
        public void RemResourceList(ResourceList resourceList) {
            foreach (var key in resourceList.Keys) {
                if (ContainsKey(key))
                    base[key] -= resourceList[key];
                else
                    base[key] = -resourceList[key];
            }
        }

        public void AddResource(Sprite sprite, int count) {
            if (ContainsKey(sprite))
                base[sprite] += count;
            else
                base[sprite] = count;
        }

        public ResourceList Copy() {
            ResourceList resourceList = new ResourceList();
            resourceList.AddResourceList(this);
            return resourceList;
        }

        public void RemoveNegativeValues() {
            // The keys are snapshotted first so that values can be rewritten while looping.
            var list = new List<Sprite>(Keys);
            foreach (var key in list) {
                if (base[key] < 0)
                    base[key] = 0;
            }
        }

        public void RemovePositiveValues() {
            var list = new List<Sprite>(Keys);
            foreach (var key in list) {
                if (base[key] > 0)
                    base[key] = 0;
            }
        }

        public ResourceList getPositiveValues() {
            ResourceList res = Copy();
            res.RemoveNegativeValues();
            return res;
        }

        public ResourceList getNegativeValues() {
            ResourceList res = Copy();
            res.RemovePositiveValues();
            return res;
        }

        /// <summary>
        /// Only sprites whose texture is larger than 1x1 are counted. A list that holds nonzero
        /// amounts only for such tiny sprites still reports empty.
        /// </summary>
        public bool isEmpty() {
            foreach (var key in Keys)
                if (isNeedShow(key) && (base[key] != 0))
                    return false;
            return true;
        }

        public override string ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (KeyValuePair<Sprite, int> pair in this) {
                sb.Append(pair.Key.name);
                sb.Append(' ');
                sb.Append(pair.Value);
                sb.Append('\n');
            }
            return sb.ToString();
        }

        public static bool isNeedShow(Sprite _sprite) {
            return (_sprite.texture.height > 1) && (_sprite.texture.width > 1);
        }

        public static ResourceList operator +(ResourceList r1, ResourceList r2) {
            ResourceList res = r1.Copy();
            res.AddResourceList(r2);
            return res;
        }
        public static ResourceList operator -(ResourceList r1, ResourceList r2) {
            ResourceList res = r1.Copy();
            res.RemResourceList(r2);
            return res;
        }
        /// <summary>
        /// Only keys from r1 are kept. Keys missing from r2 become 0. For example, {a:2,b:3} *
        /// {a:4} gives {a:8,b:0}.
        /// </summary>
        public static ResourceList operator *(ResourceList r1, ResourceList r2) {
            ResourceList res = r1.Copy();
            foreach (var key in r1.Keys) {
                if (r2.ContainsKey(key))
                    res[key] *= r2[key];
                else
                    res[key] = 0;
            }
            return res;
        }
        public static bool isBase(Sprite key) {
            foreach (var sprite in BaseResources)
                if (key == sprite) return true;
            return false;
        }


        /// <summary>
        /// Every key of r2 must be covered by r1, with absent keys counted as 0. Keys that appear
        /// only in r1 are ignored. For example, {a:5} &gt;= {a:3,b:0} is true, but {a:5} &gt;=
        /// {b:1} is false.
        /// </summary>
        public static bool operator >=(ResourceList r1, ResourceList r2) {
            foreach (var key in r2.Keys) {
                int val = r1.ContainsKey(key) ? r1[key] : 0;
                if (val < r2[key]) return false;
            }
            return true;
        }
        /// <summary>
        /// Defined by swapping the operands of &gt;=.
        /// </summary>
        public static bool operator <=(ResourceList r1, ResourceList r2) {
            return r2 >= r1;
        }
    } // ResourceList
} // game namespace
