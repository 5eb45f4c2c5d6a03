/*
 * Stores string-keyed data in lists of key/value pair objects that Unity can serialize, and
 * exposes each list through the IDictionary interface. SerializedDictionary implements lookup,
 * removal, enumeration and the indexer by scanning the pair list that a subclass supplies through
 * KeyValuePairs. Each subclass owns that serialized list and supplies Add, SafeAdd and FindPair.
 * The PropertyData dictionary also has helpers that edit single PropertyData items inside a key's
 * list. The rest of the file has JsonWriter helpers that write a property name and its value in
 * one call, and attributes that mark members to be ignored, included or aliased during JSON
 * serialization.
 */
namespace MIVEFEN.SceneBuilder
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Base for the concrete dictionaries below. Entries live in a List, so every lookup is a
    /// linear scan in insertion order, and the first entry whose key matches wins. Keys are
    /// compared by calling Equals on the stored key, so a stored null key makes those scans throw
    /// NullReferenceException.
    /// </summary>
    public abstract class SerializedDictionary<TKeyValuePair, TKey, TValue> : IDictionary<TKey, TValue> where TKeyValuePair : SerializedKeyValuePair<TKey, TValue> where TKey : IEquatable<TKey>
    {
        /// <summary>
        /// The live list that all base members read and change. Subclasses return their own
        /// serialized field, so changes made through the base class land directly in that field.
        /// </summary>
        protected abstract List<TKeyValuePair> KeyValuePairs { get; }

        /// <summary>
        /// Each subclass rejects a key that is already present by throwing ArgumentException. The
        /// indexer setter and Add(KeyValuePair) both send new keys here.
        /// </summary>
        public abstract void Add(TKey key, TValue value);

        /// <summary>
        /// Returns at the first match. The subclasses' Add and SafeAdd also use this method as
        /// their check before inserting.
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            using(IEnumerator<TKeyValuePair> enumerator = this.KeyValuePairs.GetEnumerator())
            {
                while(enumerator.MoveNext())
                {
                    if(enumerator.Current.Key.Equals(key))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Values are compared with the default equality comparer, which handles null on either
        /// side, so a null value matches a stored null.
        /// </summary>
        public bool ContainsValue(TValue value)
        {
            EqualityComparer<TValue> comparer = EqualityComparer<TValue>.Default;
            using(IEnumerator<TKeyValuePair> enumerator = this.KeyValuePairs.GetEnumerator())
            {
                while(enumerator.MoveNext())
                {
                    if(comparer.Equals(enumerator.Current.Value, value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the first entry with the key and returns at once, so duplicates added
        /// through a constructor survive. Example: with keys [a, b, a], Remove(a) leaves [b, a] and
        /// returns true.
        /// </summary>
        public bool Remove(TKey key)
        {
            for(int i = 0; i < KeyValuePairs.Count; i++)
            {
                if(KeyValuePairs[i].Key.Equals(key))
                {
                    KeyValuePairs.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On a miss, value is set to the type's default: false for bool, 0 for int and null for
        /// the reference-typed values.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            using(IEnumerator<TKeyValuePair> enumerator = this.KeyValuePairs.GetEnumerator())
            {
                while(enumerator.MoveNext())
                {
                    if(enumerator.Current.Key.Equals(key))
                    {
                        value = enumerator.Current.Value;
                        return true;
                    }
                }
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Throws ArgumentException rather than KeyNotFoundException when the key is absent, and
        /// the indexer getter inherits this. Use TryGetValue when a miss is expected.
        /// </summary>
        public TValue GetValue(TKey key)
        {
            foreach (TKeyValuePair key_value in this.KeyValuePairs)
            {
                if (key_value.Key.Equals(key))
                {
                    return key_value.Value;
                }
            }
            throw new ArgumentException("No value was found for the given key");
        }

        /// <summary>
        /// Only delegates to FindPair. The result is the stored pair object itself, so setting its
        /// Value edits the dictionary directly.
        /// </summary>
        public TKeyValuePair FindValuePair(TKey key)
        {
            return FindPair(key);
        }

        /// <summary>
        /// Subclasses search with string ==, which compares by value and, unlike the Equals scans
        /// in this class, does not throw on a stored null key. They return null when no key
        /// matches.
        /// </summary>
        public abstract TKeyValuePair FindPair(TKey key);

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Insert-or-overwrite version of Add(KeyValuePair): an existing key gets its value
        /// replaced instead of causing an exception.
        /// </summary>
        public void SafeAdd(KeyValuePair<TKey, TValue> item)
        {
            SafeAdd(item.Key, item.Value);
        }

        public abstract void SafeAdd(TKey key, TValue value);

        /// <summary>
        /// Empties the subclass's serialized list itself, not a copy.
        /// </summary>
        public void Clear()
        {
            this.KeyValuePairs.Clear();
        }

        /// <summary>
        /// Checks only the first entry with a matching key. If that entry's value differs, the
        /// result is false, even when a later duplicate key holds the requested value.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            using (IEnumerator<TKeyValuePair> enumerator = KeyValuePairs.GetEnumerator())
            {
                while(enumerator.MoveNext())
                {
                    if(enumerator.Current.Key.Equals(item.Key))
                    {
                        return EqualityComparer<TValue>.Default.Equals(enumerator.Current.Value, item.Value);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes Count entries as new KeyValuePair structs, starting at array[arrayIndex].
        /// Example: with 3 entries and arrayIndex 2, slots 2, 3 and 4 are filled. If the array is
        /// shorter than arrayIndex + Count, IndexOutOfRangeException is thrown after the earlier
        /// slots have been written.
        /// </summary>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            for(int i = 0; i < KeyValuePairs.Count; i++)
            {
                TKeyValuePair keyValuePair = KeyValuePairs[i];
                array[i + arrayIndex] = new KeyValuePair<TKey, TValue>(keyValuePair.Key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Removes an entry only when the key's first entry also holds an equal value. Remove(key)
        /// then scans again and deletes that same first entry.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (Contains(item))
            {
                Remove(item.Key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-generic enumerator required by IEnumerable; it forwards to the generic iterator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Lazy iterator that copies each pair into a KeyValuePair as it goes. Adding or removing
        /// entries during a foreach makes the List enumerator throw InvalidOperationException.
        /// Setting the value of an existing key through the indexer leaves the list itself
        /// unchanged, so that is allowed inside the loop.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (var kvp in KeyValuePairs)
            {
                yield return new KeyValuePair<TKey, TValue>(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// The getter throws ArgumentException on a missing key (see GetValue). The setter
        /// overwrites the first matching entry in place, so only an absent key reaches Add, and
        /// Add's duplicate check then cannot fail.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                return GetValue(key);
            }
            set
            {
                for(int i = 0; i < KeyValuePairs.Count; i++)
                {
                    if(KeyValuePairs[i].Key.Equals(key))
                    {
                        KeyValuePairs[i].Value = value;
                        return;
                    }
                }
                Add(key, value);
            }
        }

        /// <summary>
        /// Builds a new List in list order on every access. It is a snapshot, so adding to it or
        /// removing from it does not change the dictionary.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                List<TKey> keys = new List<TKey>();
                foreach (TKeyValuePair item in KeyValuePairs)
                {
                    keys.Add(item.Key);
                }
                return keys;
            }
        }

        /// <summary>
        /// Snapshot of the values in list order, built fresh on each access; duplicate values are
        /// kept.
        /// </summary>
        public ICollection<TValue> Values
        {
            get
            {
                List<TValue> values = new List<TValue>();
                foreach (TKeyValuePair item in KeyValuePairs)
                {
                    values.Add(item.Value);
                }
                return values;
            }
        }

        /// <summary>
        /// Counts the stored entries, duplicate keys included.
        /// </summary>
        public int Count { get { return KeyValuePairs.Count; } }

        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Copies the entries into a hashed Dictionary for fast repeated lookups. Dictionary.Add
        /// throws ArgumentException on a repeated key and ArgumentNullException on a null key. For
        /// example, a list built with keys [a, a] cannot be converted.
        /// </summary>
        public Dictionary<TKey, TValue> ToDictionary()
        {
            Dictionary<TKey, TValue> toReturn = new Dictionary<TKey, TValue>();
            foreach(TKeyValuePair keyValuePair in KeyValuePairs)
            {
                toReturn.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return toReturn;
        }
    }

    /// <summary>
    /// Serializable pair of a string key and a bool value. Key and Value read and write the two
    /// SerializeField fields.
    /// </summary>
    [Serializable]
    public class StringBoolKeyValuePairs : SerializedKeyValuePair<string, bool>
    {
        [SerializeField]
        private string m_keyVariableA;
        [SerializeField]
        private bool m_value;

        public StringBoolKeyValuePairs(string key, bool value) : base(key, value)
        {
        }

        public override string Key
        {
            get
            {
                return m_keyVariableA;
            }
            set
            {
                m_keyVariableA = value;
            }
        }

        public override bool Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }

    /// <summary>
    /// Bool-valued dictionary. Its private list is marked SerializeField, so Unity serializes it,
    /// while callers only see the base class API.
    /// </summary>
    [Serializable]
    public class StringBoolDataDictionary : SerializedDictionary<StringBoolKeyValuePairs, string, bool>
    {

        [SerializeField]
        private List<StringBoolKeyValuePairs> m_keyValuePairs = new List<StringBoolKeyValuePairs>();

        public StringBoolDataDictionary()
        {

        }

        /// <summary>
        /// Creates one entry per key, each set to true. Keys are added to the list without a
        /// ContainsKey check, so a repeated key gives duplicate entries; for example, [x, x] gives
        /// Count 2.
        /// </summary>
        public StringBoolDataDictionary(string[] keys)
        {
            m_keyValuePairs = new List<StringBoolKeyValuePairs>();
            for (int i = 0; i < keys.Length; i++)
            {
                m_keyValuePairs.Add(new StringBoolKeyValuePairs(keys[i], true));
            }
        }

        protected override List<StringBoolKeyValuePairs> KeyValuePairs { get { return m_keyValuePairs; } }

        /// <summary>
        /// The duplicate check scans the list in full before each append, so building n entries
        /// through Add costs O(n²).
        /// </summary>
        public override void Add(string key, bool value)
        {
            if(ContainsKey(key))
            {
                throw new ArgumentException("The dictionary already contains an entry with the specified key");
            }
            KeyValuePairs.Add(new StringBoolKeyValuePairs(key, value));
        }

        public override StringBoolKeyValuePairs FindPair(string key)
        {
            return m_keyValuePairs.FirstOrDefault(x => x.Key == key);
        }

        /// <summary>
        /// Upsert: if the key exists, its first entry gets the new value; otherwise a new pair is
        /// appended. ContainsKey and FindPair each scan the list.
        /// </summary>
        public override void SafeAdd(string key, bool value)
        {
            if(ContainsKey(key))
            {
                FindPair(key).Value = value;
                return;
            }
            KeyValuePairs.Add(new StringBoolKeyValuePairs(key, value));
        }
    }

    /// <summary>
    /// Serializable pair of a string key and a GameObject value, backed by the two SerializeField
    /// fields.
    /// </summary>
    [Serializable]
    public class StringGameObjectKeyValuePair : SerializedKeyValuePair<string, GameObject>
    {
        [SerializeField]
        private string m_keyVariableA;
        [SerializeField]
        private GameObject m_value;

        public StringGameObjectKeyValuePair(string key, GameObject value) : base(key, value)
        {
        }

        public override string Key
        {
            get
            {
                return m_keyVariableA;
            }
            set
            {
                m_keyVariableA = value;
            }
        }

        public override GameObject Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }

    /// <summary>
    /// GameObject-valued dictionary with the same layout and Add/SafeAdd rules as the bool
    /// dictionary.
    /// </summary>
    [Serializable]
    public class StringGameObjectDictionary : SerializedDictionary<StringGameObjectKeyValuePair, string, GameObject>
    {

        [SerializeField]
        private List<StringGameObjectKeyValuePair> m_keyValuePairs = new List<StringGameObjectKeyValuePair>();

        public StringGameObjectDictionary()
        {

        }

        /// <summary>
        /// Each key starts with a null GameObject. Repeated keys are kept as separate entries.
        /// </summary>
        public StringGameObjectDictionary(string[] keys)
        {
            m_keyValuePairs = new List<StringGameObjectKeyValuePair>();
            for (int i = 0; i < keys.Length; i++)
            {
                m_keyValuePairs.Add(new StringGameObjectKeyValuePair(keys[i], null));
            }
        }

        protected override List<StringGameObjectKeyValuePair> KeyValuePairs { get { return m_keyValuePairs; } }

        public override void Add(string key, GameObject value)
        {
            if (ContainsKey(key))
            {
                throw new ArgumentException("The dictionary already contains an entry with the specified key");
            }
            KeyValuePairs.Add(new StringGameObjectKeyValuePair(key, value));
        }

        public override StringGameObjectKeyValuePair FindPair(string key)
        {
            return m_keyValuePairs.FirstOrDefault(x => x.Key == key);
        }

        public override void SafeAdd(string key, GameObject value)
        {
            if (ContainsKey(key))
            {
                FindPair(key).Value = value;
                return;
            }
            KeyValuePairs.Add(new StringGameObjectKeyValuePair(key, value));
        }
    }

    /// <summary>
    /// Serializable pair of a string key and an int value, backed by the two SerializeField fields.
    /// </summary>
    [Serializable]
    public class StringIntKeyValuePairs : SerializedKeyValuePair<string, int>
    {
        [SerializeField]
        private string m_keyVariableA;
        [SerializeField]
        private int m_value;

        public StringIntKeyValuePairs(string key, int value) : base(key, value)
        {
        }

        public override string Key
        {
            get
            {
                return m_keyVariableA;
            }
            set
            {
                m_keyVariableA = value;
            }
        }

        public override int Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }

    /// <summary>
    /// Int-valued dictionary with the same Add/SafeAdd rules as the other concrete dictionaries.
    /// </summary>
    [Serializable]
    public class StringIntDictionary : SerializedDictionary<StringIntKeyValuePairs, string, int>
    {

        [SerializeField]
        private List<StringIntKeyValuePairs> m_keyValuePairs = new List<StringIntKeyValuePairs>();

        public StringIntDictionary()
        {

        }

        /// <summary>
        /// Every key starts at defValue, which is 0 unless given. For example, keys ["a","b"] with
        /// defValue 5 give a=5 and b=5. Repeated keys are not merged.
        /// </summary>
        public StringIntDictionary(string[]keys, int defValue = 0)
        {
            m_keyValuePairs = new List<StringIntKeyValuePairs>();
            for (int i = 0; i < keys.Length; i++)
            {
                m_keyValuePairs.Add(new StringIntKeyValuePairs(keys[i], defValue));
            }
        }

        protected override List<StringIntKeyValuePairs> KeyValuePairs { get { return m_keyValuePairs; } }

        public override void Add(string key, int value)
        {
            if (ContainsKey(key))
            {
                throw new ArgumentException("The dictionary already contains an entry with the specified key");
            }
            KeyValuePairs.Add(new StringIntKeyValuePairs(key, value));
        }

        public override StringIntKeyValuePairs FindPair(string key)
        {
            return m_keyValuePairs.FirstOrDefault(x => x.Key == key);
        }

        public override void SafeAdd(string key, int value)
        {
            if (ContainsKey(key))
            {
                FindPair(key).Value = value;
                return;
            }
            KeyValuePairs.Add(new StringIntKeyValuePairs(key, value));
        }
    }

    /// <summary>
    /// Serializable pair of a string key and a Material value, backed by the two SerializeField
    /// fields.
    /// </summary>
    [Serializable]
    public class StringMaterialKeyValuePair : SerializedKeyValuePair<string, Material>
    {
        [SerializeField]
        private string m_keyVariableA;
        [SerializeField]
        private Material m_value;

        public StringMaterialKeyValuePair(string key, Material value) : base(key, value)
        {
        }

        public override string Key
        {
            get
            {
                return m_keyVariableA;
            }
            set
            {
                m_keyVariableA = value;
            }
        }

        public override Material Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }

    /// <summary>
    /// Material-valued dictionary with the same Add/SafeAdd rules as the other concrete
    /// dictionaries.
    /// </summary>
    [Serializable]
    public class StringMaterialDictionary : SerializedDictionary<StringMaterialKeyValuePair, string, Material>
    {

        [SerializeField]
        private List<StringMaterialKeyValuePair> m_keyValuePairs = new List<StringMaterialKeyValuePair>();

        public StringMaterialDictionary()
        {

        }

        /// <summary>
        /// Each key starts with a null Material. Repeated keys are kept as separate entries.
        /// </summary>
        public StringMaterialDictionary(string[] keys)
        {
            m_keyValuePairs = new List<StringMaterialKeyValuePair>();
            for (int i = 0; i < keys.Length; i++)
            {
                m_keyValuePairs.Add(new StringMaterialKeyValuePair(keys[i], null));
            }
        }

        protected override List<StringMaterialKeyValuePair> KeyValuePairs { get { return m_keyValuePairs; } }

        public override void Add(string key, Material value)
        {
            if (ContainsKey(key))
            {
                throw new ArgumentException("The dictionary already contains an entry with the specified key");
            }
            KeyValuePairs.Add(new StringMaterialKeyValuePair(key, value));
        }

        public override StringMaterialKeyValuePair FindPair(string key)
        {
            return m_keyValuePairs.FirstOrDefault(x => x.Key == key);
        }

        public override void SafeAdd(string key, Material value)
        {
            if (ContainsKey(key))
            {
                FindPair(key).Value = value;
                return;
            }
            KeyValuePairs.Add(new StringMaterialKeyValuePair(key, value));
        }
    }

    /// <summary>
    /// Serializable pair of a string key and a Mesh value, backed by the two SerializeField fields.
    /// </summary>
    [Serializable]
    public class StringMeshKeyValuePair : SerializedKeyValuePair<string, Mesh>
    {
        [SerializeField]
        private string m_keyVariableA;
        [SerializeField]
        private Mesh m_value;

        public StringMeshKeyValuePair(string key, Mesh value) : base(key, value)
        {
        }

        public override string Key
        {
            get
            {
                return m_keyVariableA;
            }
            set
            {
                m_keyVariableA = value;
            }
        }

        public override Mesh Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }

    /// <summary>
    /// Mesh-valued dictionary with the same Add/SafeAdd rules as the other concrete dictionaries.
    /// </summary>
    [Serializable]
    public class StringMeshDictionary : SerializedDictionary<StringMeshKeyValuePair, string, Mesh>
    {

        [SerializeField]
        private List<StringMeshKeyValuePair> m_keyValuePairs = new List<StringMeshKeyValuePair>();

        public StringMeshDictionary()
        {

        }

        /// <summary>
        /// Each key starts with a null Mesh. Repeated keys are kept as separate entries.
        /// </summary>
        public StringMeshDictionary(string[] keys)
        {
            m_keyValuePairs = new List<StringMeshKeyValuePair>();
            for (int i = 0; i < keys.Length; i++)
            {
                m_keyValuePairs.Add(new StringMeshKeyValuePair(keys[i], null));
            }
        }

        protected override List<StringMeshKeyValuePair> KeyValuePairs { get { return m_keyValuePairs; } }

        public override void Add(string key, Mesh value)
        {
            if (ContainsKey(key))
            {
                throw new ArgumentException("The dictionary already contains an entry with the specified key");
            }
            KeyValuePairs.Add(new StringMeshKeyValuePair(key, value));
        }

        public override StringMeshKeyValuePair FindPair(string key)
        {
            return m_keyValuePairs.FirstOrDefault(x => x.Key == key);
        }

        public override void SafeAdd(string key, Mesh value)
        {
            if (ContainsKey(key))
            {
                FindPair(key).Value = value;
                return;
            }
            KeyValuePairs.Add(new StringMeshKeyValuePair(key, value));
        }
    }

    /// <summary>
    /// Pair whose value is a list of PropertyData items for one key. FindValue identifies an item
    /// in that list by its serializedObject together with its propertyName, not by reference.
    /// </summary>
    [Serializable]
    public class StringPropertyDataKeyValuePair : SerializedKeyValuePair<string, List<PropertyData>>
    {
        [SerializeField]
        private string m_keyVariableA;
        [SerializeField]
        private List<PropertyData> m_value;

        public StringPropertyDataKeyValuePair(string key, List<PropertyData> value) : base(key, value)
        {
        }

        public override string Key
        {
            get
            {
                return m_keyVariableA;
            }
            set
            {
                m_keyVariableA = value;
            }
        }
        /// <summary>
        /// Returns the first item whose serializedObject and propertyName both equal the probe's,
        /// or the default when none does. Other fields of the probe are ignored. m_value must not
        /// be null, because List.Find is called on it.
        /// </summary>
        public PropertyData FindValue(PropertyData item)
        {
            return m_value.Find(x => x.serializedObject == item.serializedObject && x.propertyName == item.propertyName);
        }
        public override List<PropertyData> Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }

    /// <summary>
    /// Maps a key to a list of PropertyData. Its helpers insert, update, rename or retarget single
    /// items in a key's list, and create the key when it is missing.
    /// </summary>
    [Serializable]
    public class StringPropertyDataDictionary : SerializedDictionary<StringPropertyDataKeyValuePair, string, List<PropertyData>>
    {

        [SerializeField]
        private List<StringPropertyDataKeyValuePair> m_keyValuePairs = new List<StringPropertyDataKeyValuePair>();

        public StringPropertyDataDictionary()
        {
        }

        /// <summary>
        /// Unlike the other string[] constructors, this one goes through SafeAdd, so a repeated key
        /// becomes one entry. Each key gets its own new empty list rather than a shared one.
        /// Example: [a, a, b] gives Count 2.
        /// </summary>
        public StringPropertyDataDictionary(string[] keys)
        {
            m_keyValuePairs = new List<StringPropertyDataKeyValuePair>();
            for (int i = 0; i < keys.Length; i++)
            {
                SafeAdd(keys[i], new List<PropertyData>());
            }
        }

        protected override List<StringPropertyDataKeyValuePair> KeyValuePairs { get { return m_keyValuePairs; } }

        public override void Add(string key, List<PropertyData> value)
        {
            if (ContainsKey(key))
            {
                throw new ArgumentException("The dictionary already contains an entry with the specified key");
            }
            KeyValuePairs.Add(new StringPropertyDataKeyValuePair(key, value));
        }

        /// <summary>
        /// Upserts one item. A missing key gets a new one-item list. Otherwise, an item with the
        /// same serializedObject and propertyName is replaced at its index, or the new item is
        /// appended. Example: if key k holds [p1(S,"speed")], adding p2(S,"speed") gives [p2], and
        /// adding p3(S,"size") instead gives [p1, p3].
        /// </summary>
        public void AddSafeItem(string key, PropertyData value)
        {
            StringPropertyDataKeyValuePair isKey = FindPair(key);
            if (isKey == null)
            {
                Add(key, new List<PropertyData> { value });
            }
            else
            {
                PropertyData isKeyValue = isKey.FindValue(value);

                if (isKeyValue == null)
                {
                    isKey.Value.Add(value);
                }
                else
                {
                    // Replaces the element instead of changing it, so the list slot now holds the
                    // caller's object at the same position.
                    isKey.Value[isKey.Value.IndexOf(isKeyValue)] = value;
                }
            }
        }

        /// <summary>
        /// Renames the stored item that matches value's serializedObject and propertyName. With no
        /// match, the caller's value object is renamed and inserted, and the key is created if
        /// needed. Because the name is part of FindValue's match, later calls must pass the new
        /// name to reach this item. In the match branch, the caller's object keeps its old name
        /// unless it is the stored item itself.
        /// </summary>
        public void ChangePropertyName(string key, PropertyData value, string newName)
        {
            StringPropertyDataKeyValuePair isKey = FindPair(key);
            if (isKey == null)
            {
                value.propertyName = newName;
                Add(key, new List<PropertyData> { value });
            }
            else
            {
                PropertyData isKeyValue = isKey.FindValue(value);

                if (isKeyValue == null)
                {
                    value.propertyName = newName;
                    isKey.Value.Add(value);
                }
                else
                {
                    isKeyValue.propertyName = newName;
                }
            }
        }

        /// <summary>
        /// Same flow as ChangePropertyName, but it changes serializedObject, the other half of
        /// FindValue's match. A probe holding the old object no longer finds the item afterwards.
        /// </summary>
        public void ChangePropertySerializedObject(string key, PropertyData value, MonoBehaviour newScript)
        {
            StringPropertyDataKeyValuePair isKey = FindPair(key);
            if (isKey == null)
            {
                value.serializedObject = newScript;
                Add(key, new List<PropertyData> { value });
            }
            else
            {
                PropertyData isKeyValue = isKey.FindValue(value);

                if (isKeyValue == null)
                {
                    value.serializedObject = newScript;
                    isKey.Value.Add(value);
                }
                else
                {
                    isKeyValue.serializedObject = newScript;
                }
            }
        }

        /// <summary>
        /// Same flow again, but overrideObject is not part of FindValue's match, so the same probe
        /// still finds the item after the change.
        /// </summary>
        public void ChangePropertyOverrideObject(string key, PropertyData value, UnityEngine.Object newObject)
        {
            StringPropertyDataKeyValuePair isKey = FindPair(key);
            if (isKey == null)
            {
                value.overrideObject = newObject;
                Add(key, new List<PropertyData> { value });
            }
            else
            {
                PropertyData isKeyValue = isKey.FindValue(value);

                if (isKeyValue == null)
                {
                    value.overrideObject = newObject;
                    isKey.Value.Add(value);
                }
                else
                {
                    isKeyValue.overrideObject = newObject;
                }
            }
        }

        /// <summary>
        /// The key must already exist, because FindPair returns null otherwise and the next line
        /// then throws NullReferenceException. List.Remove uses the item's Equals rather than
        /// FindValue's serializedObject/propertyName match, and it removes only the first equal
        /// item.
        /// </summary>
        public void RemoveItem(string key, PropertyData value)
        {
            StringPropertyDataKeyValuePair isKey = FindPair(key);
            isKey.Value.Remove(value);
        }

        public override StringPropertyDataKeyValuePair FindPair(string key)
        {
            return m_keyValuePairs.FirstOrDefault(x => x.Key == key);
        }

        /// <summary>
        /// Replaces the whole list of an existing key. To merge single items, use AddSafeItem.
        /// </summary>
        public override void SafeAdd(string key, List<PropertyData> value)
        {
            if (ContainsKey(key))
            {
                FindPair(key).Value = value;
                return;
            }
            KeyValuePairs.Add(new StringPropertyDataKeyValuePair(key, value));
        }
    }

    /// <summary>
    /// Serializable pair of a string key and a SceneObject value, backed by the two SerializeField
    /// fields.
    /// </summary>
    [Serializable]
    public class StringSceneObjectKeyValuePair : SerializedKeyValuePair<string, SceneObject>
    {
        [SerializeField]
        private string m_keyVariableA;
        [SerializeField]
        private SceneObject m_value;

        public StringSceneObjectKeyValuePair(string key, SceneObject value) : base(key, value)
        {
        }

        public override string Key
        {
            get
            {
                return m_keyVariableA;
            }
            set
            {
                m_keyVariableA = value;
            }
        }

        public override SceneObject Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }

    /// <summary>
    /// SceneObject-valued dictionary. Besides the empty constructor, it can start from an existing
    /// pair list.
    /// </summary>
    [Serializable]
    public class StringSceneObjectDictionary : SerializedDictionary<StringSceneObjectKeyValuePair, string, SceneObject>
    {

        [SerializeField]
        private List<StringSceneObjectKeyValuePair> m_keyValuePairs = new List<StringSceneObjectKeyValuePair>();

        /// <summary>
        /// Copies the list, so adds and removes on either list do not affect the other. The pair
        /// objects themselves are shared, so setting Value on one is visible through both. A null
        /// list throws ArgumentNullException.
        /// </summary>
        public StringSceneObjectDictionary(List<StringSceneObjectKeyValuePair> list)
        {
            m_keyValuePairs = new List<StringSceneObjectKeyValuePair>(list);
        }

        public StringSceneObjectDictionary()
        {
            m_keyValuePairs = new List<StringSceneObjectKeyValuePair>();
        }

        protected override List<StringSceneObjectKeyValuePair> KeyValuePairs { get { return m_keyValuePairs; } }

        public override void Add(string key, SceneObject value)
        {
            if (ContainsKey(key))
            {
                throw new ArgumentException("The dictionary already contains an entry with the specified key");
            }
            KeyValuePairs.Add(new StringSceneObjectKeyValuePair(key, value));
        }

        public override StringSceneObjectKeyValuePair FindPair(string key)
        {
            return m_keyValuePairs.FirstOrDefault(x => x.Key == key);
        }

        public override void SafeAdd(string key, SceneObject value)
        {
            if (ContainsKey(key))
            {
                FindPair(key).Value = value;
                return;
            }
            KeyValuePairs.Add(new StringSceneObjectKeyValuePair(key, value));
        }
    }
}

namespace MIVEFEN.LitJson.Extensions
{
    /// <summary>
    /// Shorthands that write a property name followed by its value on a JsonWriter in one call. The
    /// overload is chosen by the value's static type: an int argument goes to the long overload,
    /// and a float goes to the double overload.
    /// </summary>
    public static class Extensions
    {
        public static void WriteProperty(this JsonWriter w, string name, long value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }

        public static void WriteProperty(this JsonWriter w, string name, string value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }

        public static void WriteProperty(this JsonWriter w, string name, bool value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }

        public static void WriteProperty(this JsonWriter w, string name, double value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }
    }
}

namespace MIVEFEN.LitJson
{
    using System;
    using System.Collections.Generic;

    //
    // Summary:
    //     Attribute for ignoring members during serlialization and deserlialization.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonIgnore : Attribute
    {
        //
        // Summary:
        //     Creates a new JsonIgnore instance with serializing and deserializing configured
        //     for ignoring.

        public JsonIgnore()
        {
            Usage = JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing;
        }

        //
        // Summary:
        //     Creates a new JsonIgnore instance.
        //
        // Parameters:
        //   usage:
        //     When JsonIgnore will be used
        public JsonIgnore(JsonIgnoreWhen usage)
        {
            Usage = usage;
        }

        //
        // Summary:
        //     Gets when properties shall be ignored.
        public JsonIgnoreWhen Usage { get; private set; }
    }

    //
    // Summary:
    //     Attribute for ignoring members based on their names. Allows multiple to be used
    //     on a single type.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class JsonIgnoreMember : Attribute
    {
        //
        // Summary:
        //     Creates a new JsonIgnoreMember instance.
        //
        // Parameters:
        //   members:
        //     The names of the methods or properties to ignore, aggregated into a set.
        public JsonIgnoreMember(params string[] members) : this((ICollection<string>)members)
        {
        }

        //
        // Summary:
        //     Creates a new JsonIgnoreMember instance.
        //
        // Parameters:
        //   members:
        //     The names of the methods or properties to ignore, given as a collection.
        public JsonIgnoreMember(ICollection<string> members)
        {
            // Copies the names into a set, so duplicates collapse; for example, ("Id", "Id",
            // "Name") keeps two names. A null collection throws ArgumentNullException. The params
            // constructor reaches this one only because it casts its array to ICollection<string>.
            // Without the cast, the call would bind back to the params constructor itself.
            Members = new HashSet<string>(members);
        }

        //
        // Summary:
        //     Gets which members will be ignored from serializing or deserializing.
        public HashSet<string> Members { get; private set; }
    }

    //
    // Summary:
    //     Attribute for including fields or properties when serializing and deserializing.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonInclude : Attribute
    {
        //
        // Summary:
        //     Creates a new JsonInclude instance.
        public JsonInclude()
        {
        }
    }

    //
    // Summary:
    //     Attribute for specifying an alias that will be accepted when deserializing a
    //     field or property.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonAlias : Attribute
    {
        //
        // Summary:
        //     Creates a new JsonAlias instance.
        //
        // Parameters:
        //   aliasName:
        //     The name that will be accepted when deserializing the Member
        //
        //   acceptOriginalName:
        //     Should the original name also be accepted during deserialization
        public JsonAlias(string aliasName, bool acceptOriginalName = false)
        {
            // Unless acceptOriginalName is passed as true, only the alias is accepted when
            // reading.
            Alias = aliasName;
            AcceptOriginal = acceptOriginalName;
        }

        //
        // Summary:
        //     The aliased name
        public string Alias { get; private set; }

        //
        // Summary:
        //     Is it allowed to accept the original name
        public bool AcceptOriginal { get; private set; }
    }
}
