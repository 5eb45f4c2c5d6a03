/*
 * Base for serializable key-value pairs whose storage comes from subclass overrides of Key and
 * Value. The constructor writes through those overrides, and AsKeyValuePair copies them into a
 * KeyValuePair.
 */
using System;
using System.Collections.Generic;

namespace MIVEFEN.SceneBuilder
{
	public abstract class SerializedKeyValuePair<TKey, TValue> where TKey : IEquatable<TKey>
	{
		public abstract TKey Key { get; set; }
		public abstract TValue Value { get; set; }

		public SerializedKeyValuePair(TKey key, TValue value)
		{
			this.Key = key;
			this.Value = value;
		}
		public KeyValuePair<TKey, TValue> AsKeyValuePair()
		{
			return new KeyValuePair<TKey, TValue>(Key, Value);
		}
	}
}
