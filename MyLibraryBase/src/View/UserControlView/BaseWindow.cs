/*
 * Contract for window views that can open a file from its path.
 */
namespace MyLibraryBase.View.UserControlView
{
	public interface BaseWindow
	{
		void OpenFile(string path);
	}
}
