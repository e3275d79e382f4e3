/*
 * Lets Unity save a Dictionary by flattening it into parallel key and value arrays before
 * serialization and rebuilding it from them afterward. Concrete subclasses fix the type arguments
 * and carry [Serializable] so Unity can store them. New gives an instance with an empty
 * dictionary, because the protected constructor leaves it null and OnBeforeSerialize would then
 * fail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.Tools.SerializableDictionary
{
    public abstract class SerializableDictionary<K, V> : ISerializationCallbackReceiver
	{
		[SerializeField]
		private K[] keys;
		[SerializeField]
		private V[] values;

		public Dictionary<K, V> dictionary;

		protected SerializableDictionary() { }

		public static T New<T>() where T : SerializableDictionary<K, V>, new()
		{
			var t = new T();
			t.dictionary = new Dictionary<K, V>();
			return t;
		}

		// save the dictionary to arrays
		public void OnBeforeSerialize()
		{
			// The arrays are sized to the current count so that they hold exactly one slot per
			// entry.
			var count = dictionary.Count;
			keys = new K[count];
			values = new V[count];

			var i = 0;
			foreach (var kvp in dictionary)
			{
				keys[i] = kvp.Key;
				values[i] = kvp.Value;
				i++;
			}
		}

		// load dictionary from arrays
		public void OnAfterDeserialize()
		{
			var count = keys.Length;
			dictionary = new Dictionary<K, V>(count);
			for (var i = 0; i < count; i++)
				dictionary[keys[i]] = values[i];

			// The arrays are cleared after loading, so the dictionary holds the only copy until
			// the next OnBeforeSerialize.
			keys = null;
			values = null;
		}
	}

    [Serializable]
    public class StringIntDictionary : SerializableDictionary<string, int>
    {
    }

    [Serializable]
    public class GameObjectFloatDictionary : SerializableDictionary<GameObject, float>
    {
    }

    [Serializable]
    public class SpriteBoxTypeDictionary : SerializableDictionary<Sprite, Application.BoxType>
    {
    }
}
