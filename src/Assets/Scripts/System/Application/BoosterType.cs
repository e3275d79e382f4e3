/*
 * Booster kinds as a plain enum, DoubleRocket being value zero.
 */
namespace Assets.Scripts.System.Application
{
	public enum BoosterType
	{
		DoubleRocket,
		DoubleBomb,
		Rainbow,
		RainbowAndDynamite
	}
}
