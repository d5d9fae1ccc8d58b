using IWshRuntimeLibrary;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// お気に入り（インターネットショートカット）1件です。
	/// </summary>
	public class FavoriteData : FavoriteDataBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="path">インターネットショートカットファイルのパス。</param>
		public FavoriteData(string path)
		{
			this.Path = path;
			// Read the same way RegisterFavoriteWindow writes it.
			var shortcut = (IWshURLShortcut)new WshShellClass().CreateShortcut(path);
			this.Url = shortcut.TargetPath;
			this.DisplayCount = FavoriteDisplayCountManager.Instance.GetDisplayCount(path);
		}

		/// <summary>
		/// 表示された回数。
		/// </summary>
		public int DisplayCount { get; set; }
	}
}
