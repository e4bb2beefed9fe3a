namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// Marks resource objects that live in a controller's folders by name only (variables, CAMs,
	/// QS4 objects...), not in a module slot; unassigning one moves the object itself instead of
	/// leaving an unnamed placeholder behind.
	/// </summary>
	public interface ILogical
	{
	}
}
