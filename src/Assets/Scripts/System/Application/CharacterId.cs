/*
 * Identifies each story character; None is first, so it is 0 and the default.
 */
namespace Assets.Scripts.System.Application
{
	public enum CharacterId
	{
		None,
		Avenlee,
		Emet,
		Grayson,
		Policeman,
		Major,
		Farmer,
		Marchant,
		Undertaker,
		Librarian,
		Gramophone,
		AncientComputer,
		GhostEmet,
		Founder
	}
}
