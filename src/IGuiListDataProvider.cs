// Feeds a list: the number of items and the filling of the renderer shown at an index.
public interface IGuiListDataProvider
{
	int ItemsCount { get; }

	void UpdateRenderer(int index, GuiBehaviour renderer);
}
