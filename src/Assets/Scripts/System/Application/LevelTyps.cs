/*
 * Kinds of level; pairs is 0, so unset fields read as pairs.
 */
namespace Assets.Scripts.System.Application
{
	public enum LevelTyps
	{
		pairs,
		matchthree
	}
}
