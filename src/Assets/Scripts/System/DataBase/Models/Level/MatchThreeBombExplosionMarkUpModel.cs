/*
 * Match-three markup with an extra list of integer lists for explosions; passing 0 and 0 to the
 * base leaves its grids empty.
 */
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Models.Level
{
	public class MatchThreeBombExplosionMarkUpModel : MatchThreeMarckUpModel
	{
		private List<List<int>> m_exploisonsMarkup = new List<List<int>>();

		public MatchThreeBombExplosionMarkUpModel() : base(0, 0)
		{
		}

		public List<List<int>> ExplosionsMarkup
		{
			get { return m_exploisonsMarkup; }
			set { m_exploisonsMarkup = value; }
		}
	}
}
