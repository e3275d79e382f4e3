/*
 * Contract for a container of T that is read by string key or by integer index. It also exposes
 * its keys, values and count. Initialize prepares its contents, and IsInitialized reports whether
 * that has happened. The contract has no members that add entries.
 */
using System.Collections.Generic;

namespace Assets.Scripts.System.Tools
{
	internal interface IContainer<T>
	{
		#region Properties

		ICollection<string> Keys
		{
			get;
		}

		ICollection<T> Values
		{
			get;
		}

		int Count
		{
			get;
		}

		bool IsInitialized
		{
			get;
		}

		bool IsReadOnly
		{
			get;
		}

		T this[string key] { get; }

		T this[int index] { get; }

		#endregion

		void Initialize();

		bool ContainsKey(string identifier);

		bool ContainsValue(T item);

		bool Contains(KeyValuePair<string, T> item);

		void CopyTo(KeyValuePair<string, T>[] array, int arrayIndex);
	}
}
