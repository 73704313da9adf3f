namespace GiraffeUtilities
{
	//A menu that undoes its unsaved preview while the wallpaper shows, and brings it back when the menu shows again.
	public interface ISpecialVisibility
	{
		void PrepareToHide();
		void RestoreToPreHiddenState();
	}
}
