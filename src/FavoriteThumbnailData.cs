using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// お気に入りと、そのボタンに表示する画像です。
	/// </summary>
	public class FavoriteThumbnailData : INotifyPropertyChanged
	{
		private BitmapSource m_thumbnail;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="favoriteData">表示するお気に入りまたはフォルダ。</param>
		public FavoriteThumbnailData(FavoriteDataBase favoriteData)
		{
			this.FavoriteData = favoriteData;
		}

		/// <summary>
		/// 表示するお気に入りまたはフォルダ。
		/// </summary>
		public FavoriteDataBase FavoriteData { get; private set; }

		/// <summary>
		/// 表示する画像。
		/// </summary>
		public BitmapSource Thumbnail
		{
			get
			{
				return m_thumbnail;
			}
			set
			{
				m_thumbnail = value;
				// A tile bound to this data shows the picture once it is assigned.
				OnPropertyChanged(new PropertyChangedEventArgs("Thumbnail"));
			}
		}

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
