using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// お気に入りのフォルダです。
	/// </summary>
	public class FavoriteFolderData : FavoriteDataBase
	{
		/// <summary>
		/// フォルダを読み込みます。サブフォルダも読み込みます。
		/// </summary>
		/// <param name="path">フォルダのパス。</param>
		public FavoriteFolderData(string path)
		{
			this.Path = path;
			// Subfolders come first, then favorites; other files are ignored.
			IEnumerable<FavoriteDataBase> folders = Directory.GetDirectories(path).Select(folderPath => new FavoriteFolderData(folderPath));
			IEnumerable<FavoriteDataBase> favorites = Directory.GetFiles(path, "*.url").Select(filePath => new FavoriteData(filePath));
			this.Items = SortByName(folders).Concat(SortByName(favorites)).ToList();
			foreach (FavoriteDataBase item in this.Items)
			{
				item.Container = this;
			}
		}

		/// <summary>
		/// フォルダ内のサブフォルダとお気に入り。
		/// </summary>
		public List<FavoriteDataBase> Items { get; private set; }

		/// <summary>
		/// フォルダ内のサブフォルダとお気に入りの数。
		/// </summary>
		public int FavoritesCount
		{
			get { return this.Items.Count; }
		}

		/// <summary>
		/// Orders by Name ignoring case; items with equal names keep their order.
		/// </summary>
		internal static IEnumerable<FavoriteDataBase> SortByName(IEnumerable<FavoriteDataBase> items)
		{
			return items.OrderBy(item => item.Name, System.StringComparer.CurrentCultureIgnoreCase);
		}
	}
}
