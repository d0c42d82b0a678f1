using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary the inspector can hold: the pairs are stored as two lists, and the dictionary is
/// built from them on first use.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue>
{
    [SerializeField]
    private List<TKey> _keys = new List<TKey>();
    [SerializeField]
    private List<TValue> _values = new List<TValue>();

    private Dictionary<TKey, TValue> _dictionary;

    public Dictionary<TKey, TValue> dictionary
    {
        get
        {
            if (_dictionary == null)
            {
                _dictionary = new Dictionary<TKey, TValue>();
                for (int i = 0; i < _keys.Count && i < _values.Count; i++)
                {
                    _dictionary[_keys[i]] = _values[i];
                }
            }
            return _dictionary;
        }
    }
}
