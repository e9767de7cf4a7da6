/*
 * Lets Unity save a generic dictionary by copying its pairs into two parallel serialized lists
 * before saving and rebuilding the dictionary from them after loading, so lists and dictionary
 * match only around serialization.
 */
using UnityEngine;
using System.Collections.Generic;


namespace game
{
	[System.Serializable]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
	{
		[SerializeField]
		private List<TKey> keys = new List<TKey>();
        
		[SerializeField]
		private List<TValue> values = new List<TValue>();

        public SerializableDictionary(int length) : base(length)
        {
        }
        
		// save the dictionary to lists
		public void OnBeforeSerialize()
		{
			keys.Clear();
			values.Clear();
			foreach (KeyValuePair<TKey, TValue> pair in this)
			{
				keys.Add(pair.Key);
				values.Add(pair.Value);
			}
		}

		// load dictionary from lists
		public void OnAfterDeserialize()
		{
			this.Clear();

			// Parallel lists must be equal in length; a mismatch means a key or value type could
			// not be serialized.
			if (keys.Count != values.Count)
				throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

			for (int i = 0; i < keys.Count; i++)
            {
                // Null keys are skipped, and a repeated key keeps its first value, so rebuilding
                // never throws on them.
                if (keys[i] != null )
                    if( !ContainsKey( keys[i] ) )
                    {
                        Add(keys[i], values[i]);
                    }
            }

        }

        private void OnGUI()
        {
            foreach (KeyValuePair<TKey, TValue> _pair in this)
            {
                GUILayout.Label("Key: " + _pair.Key + " value: " + _pair.Value);
            }
        }
    }
    
}
