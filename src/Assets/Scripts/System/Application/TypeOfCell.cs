namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// The list of the cell states types.
	/// </summary>
	public enum TypeOfCell
	{
		/// <summary>
		/// Members are listed out of numeric order. Cell_Absent (0), Cell_Emty (1) and Cell_Factory
		/// (3) share numbers with M3_Absent_Cell, M3_Emty_Cell and M3_Factory.
		/// </summary>
		Cell_None = -1,
		Cell_Absent = 0,
		Cell_Factory = 3,
		Cell_Emty = 1,
		Cell_Full = 4,
		Cell_In_Action = 2,
		Cell_Virtual_Hold = 5,
		Cell_Virtual_Hold_Matching = 6,
		Cell_Ore = 7
	}
}
