using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Com.Pelvitia.PC.JALVOTIALauncher.WpfControl;

namespace Com.Pelvitia.PC.JALVOTIALauncher.Library
{
	/// <summary>
	/// お気に入りフォルダのお気に入りと、フラット表示の並び順を管理します。
	/// </summary>
	public class FavoriteDataManager
	{
		/// <summary>
		/// アプリケーション保存先フォルダ名です。
		/// </summary>
		private static readonly string s_applicationFolderName = @"Pelvitia\TouchLauncher";

		/// <summary>
		/// 並び順の保存ファイル名です。
		/// </summary>
		private static readonly string s_orderFileName = "FavoritesOrder.dat";

		/// <summary>
		/// 保存先ディレクトリのパス
		/// </summary>
		private string m_dataFolderPath;

		/// <summary>
		/// 並び順の保存ファイルのパス
		/// </summary>
		private string m_orderFilePath;

		/// <summary>
		/// お気に入りフォルダを読み込みます。
		/// </summary>
		/// <param name="favoritesFolderPath">お気に入りフォルダのパス。</param>
		public FavoriteDataManager(string favoritesFolderPath)
		{
			this.m_dataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), s_applicationFolderName);
			this.m_orderFilePath = Path.Combine(this.m_dataFolderPath, s_orderFileName);

			this.RootFolder = new FavoriteFolderData(favoritesFolderPath);
			this.Favorites = FavoriteFolderData.SortByName(GetFavorites(this.RootFolder)).ToList();
			this.LoadFavoritesOrder();
		}

		/// <summary>
		/// お気に入りフォルダ。
		/// </summary>
		public FavoriteFolderData RootFolder { get; private set; }

		/// <summary>
		/// フォルダを除いた全てのお気に入り。フラット表示の並び順です。
		/// </summary>
		public List<FavoriteDataBase> Favorites { get; private set; }

		/// <summary>
		/// 保存された並び順があるかどうか。
		/// </summary>
		public bool IsFavoritesOrderChanged { get; private set; }

		/// <summary>
		/// 現在の並び順を保存します。
		/// </summary>
		public void SaveFavoritesOrder()
		{
			try
			{
				Directory.CreateDirectory(this.m_dataFolderPath);
				File.WriteAllLines(this.m_orderFilePath, this.Favorites.Select(favorite => favorite.Path), Encoding.UTF8);
				this.IsFavoritesOrderChanged = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// 保存された並び順を破棄し、名前順に戻します。
		/// </summary>
		public void ResetFavoritesOrder()
		{
			try
			{
				File.Delete(this.m_orderFilePath);
			}
			catch
			{
			}
			// The same list is reordered in place, since the window shows it right after.
			List<FavoriteDataBase> sorted = FavoriteFolderData.SortByName(this.Favorites).ToList();
			this.Favorites.Clear();
			this.Favorites.AddRange(sorted);
			this.IsFavoritesOrderChanged = false;
		}

		/// <summary>
		/// Puts the favorites listed in the saved order first, in that order; the rest follow in
		/// name order. Paths that no longer exist are skipped.
		/// </summary>
		private void LoadFavoritesOrder()
		{
			if (!File.Exists(this.m_orderFilePath))
			{
				return;
			}

			try
			{
				var ordered = new List<FavoriteDataBase>();
				var rest = new List<FavoriteDataBase>(this.Favorites);
				foreach (string path in File.ReadAllLines(this.m_orderFilePath, Encoding.UTF8))
				{
					FavoriteDataBase favorite = rest.FirstOrDefault(item => string.Compare(item.Path, path, StringComparison.CurrentCultureIgnoreCase) == 0);
					if (favorite != null)
					{
						ordered.Add(favorite);
						rest.Remove(favorite);
					}
				}
				this.Favorites = ordered.Concat(rest).ToList();
				this.IsFavoritesOrderChanged = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Every favorite in folder and its subfolders.
		/// </summary>
		private static IEnumerable<FavoriteDataBase> GetFavorites(FavoriteFolderData folder)
		{
			return folder.Items.SelectMany(item => (item is FavoriteFolderData) ? GetFavorites((FavoriteFolderData)item) : new[] { item });
		}
	}
}
