/*
 * Keeps a counter per path in a case-insensitive dictionary and mirrors it to a UTF-8 text file
 * under the user's local application data folder. The lazily created single instance loads the
 * file once in its constructor, and every change (increment, clear, remove, rename) rewrites the
 * whole file at once. File errors during loading and saving are swallowed, so the in-memory counts
 * remain the working data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// 登録された状態で表示された回数を管理するクラスです。
	/// </summary>
	public class FavoriteDisplayCountManager
	{
		/// <summary>
		/// シングルトンなインスタンスです。
		/// </summary>
		private static FavoriteDisplayCountManager s_instance = null;

		/// <summary>
		/// アプリケーション保存先フォルダ名です。
		/// </summary>
		private static readonly string s_applicationFolderName = @"Pelvitia\TouchLauncher";

		/// <summary>
		/// 保存ファイル名です。
		/// </summary>
		private static readonly string s_dataFileName = "DisplayCount.dat";

		/// <summary>
		/// 管理するデータの格納/表示回数の辞書です。
		/// </summary>
		private Dictionary<string, int> m_dataDictionary = null;

		/// <summary>
		/// 保存先ディレクトリのパス
		/// </summary>
		private string m_dataFolderPath = null;

		/// <summary>
		/// 保存先ファイル名。
		/// </summary>
		private string m_dataFilePath = null;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		private FavoriteDisplayCountManager()
		{
			this.m_dataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), s_applicationFolderName);
			this.m_dataFilePath = Path.Combine(this.m_dataFolderPath, s_dataFileName);

			if(!Directory.Exists(this.m_dataFolderPath))
			{
				Directory.CreateDirectory(this.m_dataFolderPath);
			}

			//大文字小文字を区別しない辞書を生成
			m_dataDictionary = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

			this.Load();
		}

		/// <summary>
		/// このクラスのシングルトンなインスタンス。
		/// </summary>
		public static FavoriteDisplayCountManager Instance
		{
			get
			{
				if(s_instance == null)
				{
					s_instance = new FavoriteDisplayCountManager();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// ロードします。
		/// </summary>
		private void Load()
		{
			//データがない場合はなにもしない。
			if(!File.Exists(this.m_dataFilePath))
			{
				return;
			}

			// An exception part-way through leaves the entries read so far in the dictionary.
			try
			{
				using(var fs = new FileStream(this.m_dataFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				using(var reader = new StreamReader(fs, Encoding.UTF8))
				{
					string line;
					while((line = reader.ReadLine()) != null)
					{
						// Each line is count, tab, path, and the path is everything after the
						// first tab. Lines with no tab, a tab at position 0 or a non-integer count
						// are skipped, and a repeated path, even in different case, keeps the last
						// value read.
						int separatorIndex = line.IndexOf('\t');
						int displayCount;
						if(separatorIndex > 0 && int.TryParse(line.Substring(0, separatorIndex), out displayCount))
						{
							this.m_dataDictionary[line.Substring(separatorIndex + 1)] = displayCount;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// 保存します。
		/// </summary>
		private void Save()
		{
			try
			{
				// FileMode.Create truncates the file, so the full dictionary is written each time
				// in the same count-tab-path format that Load reads.
				using(var fs = new FileStream(this.m_dataFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
				using(var writer = new StreamWriter(fs, Encoding.UTF8))
				{
					foreach(var pair in this.m_dataDictionary)
					{
						writer.WriteLine(pair.Value.ToString() + "\t" + pair.Key);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// 指定されたパスのお気に入りを登録完了後、引き上げた回数を取得します。
		/// </summary>
		/// <param name="favoriteFilPath">取得したいファイルのパス</param>
		/// <returns>表示回数。</returns>
		public int GetDisplayCount(string favoriteFilPath)
		{
			int displayCount = 0;
			// TryGetValue leaves the out value at 0 for an unknown path, so a path never counted
			// reports 0; a null path throws ArgumentNullException from the dictionary.
			this.m_dataDictionary.TryGetValue(favoriteFilPath, out displayCount);
			return displayCount;
		}

		/// <summary>
		/// お気に入りが引き上げられた回数を1回分カウントアップします。
		/// </summary>
		/// <param name="favoriteFilPath">ファイルのパス</param>
		public void IncrementCount(string favoriteFilPath)
		{
			int displayCount = 0;
			this.m_dataDictionary.TryGetValue(favoriteFilPath, out displayCount);

			// An unknown path starts from 0, so its first increment stores 1 and saves.
			displayCount = displayCount + 1;

			m_dataDictionary[favoriteFilPath] = displayCount;
			this.Save();
		}

		/// <summary>
		/// お気に入りボタンの使用回数をリセットします。
		/// </summary>
		public void ClearDisplayCount()
		{
			this.m_dataDictionary.Clear();
			this.Save();
		}

		/// <summary>
		/// 登録済みのパスに保存されている状態数を破棄します。
		/// </summary>
		/// <param name="favoriteFilPath">破棄したい登録済みのファイルパス。</param>
		public void Remove(string favoriteFilPath)
		{
			if(this.m_dataDictionary.Remove(favoriteFilPath))
			{
				this.Save();
			}
		}


		/// <summary>
		/// 登録済みのパスを別のパスに変更します。
		/// </summary>
		/// <param name="oldPath">古い登録済みのファイルパス。</param>
		/// <param name="newPath">登録済み側のファイルパス。</param>
		public void ChangeFavoritePath(string oldPath, string newPath)
		{
			int displayCount = 0;
			// Nothing happens when oldPath is unknown. Otherwise any count already held under
			// newPath is overwritten, and a rename that differs only in case also works because
			// the old key is removed first.
			if(this.m_dataDictionary.TryGetValue(oldPath, out displayCount))
			{
				//古いパスを登録削除して、新しいパスで状態数を登録
				this.m_dataDictionary.Remove(oldPath);
				m_dataDictionary[newPath] = displayCount;

				this.Save();
			}
		}
	}
}
