/*
 * Exercises FavoriteDataManager and the display-count store against a fresh folder for each test.
 * The folder holds two root favorites, one favorite in a subfolder and a non-favorite text file.
 * The tests cover tree loading with its sorting, containers and counts. They also cover saving and
 * resetting the flat order across manager instances, and how display counts are written, moved and
 * dropped.
 */
using System.IO;
using System.Linq;
using Com.Pelvitia.PC.JALVOTIALauncher.Library;
using Xunit;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl.Tests
{
	public class FavoriteDataManagerTests
	{
		private readonly string m_favoritesFolder;

		public FavoriteDataManagerTests()
		{
			m_favoritesFolder = Path.Combine(TestProfile.NewFolder(), "Favorites");
			// The dotted folder name checks that folders keep their whole name, since Name strips
			// extensions only from files.
			Directory.CreateDirectory(Path.Combine(m_favoritesFolder, "example.com"));
			WriteFavorite("b.url", "http://b.example/");
			// A capital A written after b checks that sorting ignores case and file creation
			// order.
			WriteFavorite("A.url", "http://a.example/");
			WriteFavorite(Path.Combine("example.com", "c.url"), "http://c.example/");
			// This file is there to confirm that only *.url files become favorites.
			File.WriteAllText(Path.Combine(m_favoritesFolder, "notes.txt"), "not a favorite");
		}

		private string WriteFavorite(string relativePath, string url)
		{
			string path = Path.Combine(m_favoritesFolder, relativePath);
			// A [DEFAULT] section with a different URL comes first, so the reader must take the
			// URL from the [InternetShortcut] section.
			File.WriteAllText(path, "[DEFAULT]\r\nBASEURL=http://other.example/\r\n[InternetShortcut]\r\nURL=" + url + "\r\n");
			return path;
		}

		private static string[] Names(FavoriteDataManager manager)
		{
			return manager.Favorites.Select(favorite => favorite.Name).ToArray();
		}

		[Fact]
		public void ClassViewReadsTheFolderTree()
		{
			string aPath = Path.Combine(m_favoritesFolder, "A.url");
			// FavoriteData reads its count when constructed, so two increments before loading must
			// show as 2 for A and 0 for c.
			FavoriteDisplayCountManager.Instance.IncrementCount(aPath);
			FavoriteDisplayCountManager.Instance.IncrementCount(aPath);

			var manager = new FavoriteDataManager(m_favoritesFolder);

			FavoriteFolderData root = manager.RootFolder;
			// Folders come before favorites, and A sorts ahead of b because case is ignored.
			Assert.Equal(new[] { "example.com", "A", "b" }, root.Items.Select(item => item.Name).ToArray());
			Assert.Equal(3, root.FavoritesCount);
			Assert.Null(root.Container);
			var sub = (FavoriteFolderData)root.Items[0];
			Assert.Null(sub.Url);
			Assert.Same(root, sub.Container);
			var c = (FavoriteData)sub.Items.Single();
			Assert.Equal("http://c.example/", c.Url);
			Assert.Same(sub, c.Container);
			var a = (FavoriteData)root.Items[1];
			Assert.Equal("http://a.example/", a.Url);
			Assert.Equal(2, a.DisplayCount);
			Assert.Equal(0, c.DisplayCount);
		}

		[Fact]
		public void FlatOrderIsSavedAndReset()
		{
			var first = new FavoriteDataManager(m_favoritesFolder);
			// The flat list spans subfolders and is sorted by name alone, so c from example.com
			// comes last.
			Assert.Equal(new[] { "A", "b", "c" }, Names(first));
			Assert.False(first.IsFavoritesOrderChanged);
			FavoriteDataBase c = first.Favorites[2];
			// Moving c to the front and then saving writes the paths in that order.
			first.Favorites.Remove(c);
			first.Favorites.Insert(0, c);
			first.SaveFavoritesOrder();
			Assert.True(first.IsFavoritesOrderChanged);

			// A favorite added after the save is not in the order file, so it goes after the saved
			// ones even though 0 sorts first by name.
			WriteFavorite("0.url", "http://0.example/");
			var second = new FavoriteDataManager(m_favoritesFolder);
			Assert.Equal(new[] { "c", "A", "b", "0" }, Names(second));
			Assert.True(second.IsFavoritesOrderChanged);

			var shown = second.Favorites;
			second.ResetFavoritesOrder();
			// Reset must reorder the very list object a bound view already holds.
			Assert.Same(shown, second.Favorites);
			Assert.Equal(new[] { "0", "A", "b", "c" }, Names(second));
			Assert.False(second.IsFavoritesOrderChanged);
			// Reset deleted the order file, so a new manager sees no saved order.
			Assert.False(new FavoriteDataManager(m_favoritesFolder).IsFavoritesOrderChanged);
		}

		[Fact]
		public void DisplayCountsArePersistedMovedAndDropped()
		{
			FavoriteDisplayCountManager counts = FavoriteDisplayCountManager.Instance;
			string dataFile = Path.Combine(TestProfile.DataFolder, "DisplayCount.dat");
			// The count store is a shared instance that persists to a file, so it is cleared first
			// to keep counts from earlier tests out.
			counts.ClearDisplayCount();

			counts.IncrementCount("/f/a.url");
			counts.IncrementCount("/f/a.url");
			counts.IncrementCount("/f/b.url");
			// Each line is the count, a tab, then the path, in the order paths were first counted.
			Assert.Equal(new[] { "2\t/f/a.url", "1\t/f/b.url" }, File.ReadAllLines(dataFile));

			// The old path given in another case still matches, and its count of 2 moves to the
			// new path.
			counts.ChangeFavoritePath("/f/A.URL", "/f/c.url");
			Assert.Equal(0, counts.GetDisplayCount("/f/a.url"));
			Assert.Equal(2, counts.GetDisplayCount("/f/c.url"));

			counts.Remove("/f/b.url");
			Assert.Equal(new[] { "2\t/f/c.url" }, File.ReadAllLines(dataFile));

			counts.ClearDisplayCount();
			Assert.Equal(0, counts.GetDisplayCount("/f/c.url"));
			Assert.Empty(File.ReadAllLines(dataFile));
		}
	}
}
