/*
 * Serializable data record for one associations element, holding its key, its sprite, the keys of
 * the components it is made from and its generation, which defaults to 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Associations
{
	[global::System.Serializable]
	public class AssociationsElementModel
	{
		public string Key => m_key;
		[SerializeField] 
		private string m_key;
		public Sprite Sprite => m_sprite;
		[SerializeField] 
		private Sprite m_sprite;
		public List<string> Components => m_components;
		[SerializeField] 
		private List<string> m_components = new List<string>();
		public int Generation => m_generation;
		[SerializeField] 
		private int m_generation = 1;

		public AssociationsElementModel(string key, Sprite sprite)
		{
			m_key = key;
			m_sprite = sprite;
			m_generation = 1;
		}

		/// <summary>
		/// Builds a combined element from exactly two component keys, replacing the field's initial
		/// empty list.
		/// </summary>
		public AssociationsElementModel(string key, Sprite sprite, string component1, string component2, int generation)
		{
			m_key = key;
			m_sprite = sprite;
			m_components = new List<string>();
			m_components.Add(component1);
			m_components.Add(component2);
			m_generation = generation;
		}
	}
}
