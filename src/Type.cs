/*
 * Enumerations for the WPF controls; PrintMode is what PrintModeSelectionWindow reports when a
 * print button is pressed.
 */
namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	public enum ActionType
	{
		IEBack,
		ShowFavorites,
		IEAddFavorites,
		IECloseTab,
		IEPrint,
		IEZoom,
		IETextInput,
		CloseWindow,
		Print,
		CaptureScreen,
		TextInput,
		LaunchIE,
		TouchLock,
		TouchMode,
	}

	public enum FavoriteViewMode
	{
		ClassView,
		FlatView,
		RankingView,
	}

	public enum PrintMode
	{
		Normal,
		Preview,
		Screen,
	}
}
