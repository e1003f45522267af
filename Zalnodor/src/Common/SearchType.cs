namespace Zalnodor.Common
{
	/// <summary>
	/// Which field the search box text is matched against; Rating searches favourites.
	/// </summary>
	public enum SearchType
	{
		All,
		Title,
		Artist,
		Album,
		Genre,
		Year,
		Rating,
	}
}
