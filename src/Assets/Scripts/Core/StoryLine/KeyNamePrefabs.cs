/*
 * A serializable pair of strings, key and namePrefab, which lets Unity store it in inspector
 * lists.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Core.Storyline
{
    [Serializable]
    public class KeyNamePrefabs
	{
		public string key = string.Empty;
		public string namePrefab = string.Empty;
	}
}
