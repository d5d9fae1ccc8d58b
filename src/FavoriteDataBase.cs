using System.ComponentModel;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// お気に入りとお気に入りフォルダの基底クラスです。
	/// </summary>
	public abstract class FavoriteDataBase : INotifyPropertyChanged
	{
		private string m_path;

		/// <summary>
		/// ファイルまたはフォルダのパス。
		/// </summary>
		public string Path
		{
			get
			{
				return m_path;
			}
			set
			{
				m_path = value;
				// Name is derived from Path, so a rename shows on every binding to either.
				OnPropertyChanged(new PropertyChangedEventArgs("Path"));
				OnPropertyChanged(new PropertyChangedEventArgs("Name"));
			}
		}

		/// <summary>
		/// 拡張子を除いたファイル名またはフォルダ名。
		/// </summary>
		public string Name
		{
			get { return this is FavoriteFolderData ? System.IO.Path.GetFileName(m_path) : System.IO.Path.GetFileNameWithoutExtension(m_path); }
		}

		/// <summary>
		/// お気に入りのURL。フォルダの場合は null。
		/// </summary>
		public string Url { get; protected set; }

		/// <summary>
		/// このお気に入りを含むフォルダ。ルートフォルダの場合は null。
		/// </summary>
		public FavoriteFolderData Container { get; internal set; }

		/// <summary>
		/// プロパティが変更された時に発生します。
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
