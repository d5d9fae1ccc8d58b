/*
 * Builds the favorites manager from the user's Favorites folder and opens a FavoritesWindow over
 * it, with every caption and message supplied in English. The window starts in the folder view.
 * When the dialog is accepted, the chosen favorite's URL is written to the console. The program
 * then ends, whatever the dialog's result.
 */
using System;
using System.Windows;
using Com.Pelvitia.PC.JALVOTIALauncher.Library;
using Com.Pelvitia.PC.JALVOTIALauncher.WpfControl;

namespace Example
{
	/// <summary>
	/// Shows the user's Internet Explorer favorites and prints the URL of the one chosen.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// WPF windows must be created on a single-threaded apartment thread, so Main needs this
		/// attribute before any window exists.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			// The application object makes the library's pack URIs and resources available.
			new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

			// All reading happens in the constructor: every subfolder and .url file is loaded
			// here, and the flat list is reordered if an order file was saved earlier.
			var manager = new FavoriteDataManager(Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
			var window = new FavoritesWindow(manager, null);
			// Two resource sets are passed: the first labels the list window, the second the
			// window shown for a single favorite.
			window.SetStringResources(
				new FavoriteWindowStringResources
				{
					WindowTitle = "Favorites",
					PreviousPageButtonText = "Previous",
					NextPageButtonText = "Next",
					ClassViewButtonText = "Folders",
					FlatViewButtonText = "All",
					RankingViewButtonText = "Ranking",
					ResetFavoriteOrderButtonText = "Reset order",
					ResetRankingButtonText = "Reset ranking",
					FolderNameEllipsisString = "…",
					MaximizeLabelText = "Maximize",
					RestoreLabelText = "Restore",
					CloseLabelText = "Close",
					ResetRankingConfirmationMessage = "Reset the ranking?",
					ResetFavoriteOrderConfirmationMessage = "Reset the order?",
				},
				new FavoriteDetailWindowStringResources
				{
					WindowTitle = "Favorite",
					ShowFavoriteButtonText = "Open",
					ChangeNameButtonText = "Rename",
					AcceptChangeNameButtonText = "OK",
					CancelChangeNameButtonText = "Cancel",
					ChangeNameConfirmationMessage = "Rename this favorite?",
					InvalidFileNameMessage = "The name contains characters that cannot be used.",
					DeleteButtonText = "Delete",
					AcceptDeleteButtonText = "Delete",
					CancelDeleteButtonText = "Cancel",
					DeleteConfirmationMessage = "Delete this favorite?",
					OverWriteConfirmationMessage = "A favorite with this name exists. Replace it?",
					FavoriteNameTooLongMessage = "The name is too long.",
					RegisterFavoriteErrorMessage = "The favorite could not be changed.",
					Message = "Choose what to do with this favorite.",
				});
			// Set before ShowDialog, so the window opens directly in the folder view.
			window.ViewMode = FavoriteViewMode.ClassView;
			// ShowDialog returns a nullable bool, and comparing with true treats both false and
			// null as no choice, so nothing is printed on cancel or close.
			if (window.ShowDialog() == true)
			{
				Console.WriteLine(window.TargetUrl);
			}
		}
	}
}
