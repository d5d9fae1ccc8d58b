/*
 * Builds a button that starts the file at Path with Arguments. The seven-argument constructor,
 * which the other argument-taking constructors chain to, decides Installed once by checking the
 * path (and, for shortcuts, their target), and when the file is installed it replaces the default
 * icon with the file's associated icon. Installed then decides the displayed Text, CanChangeText
 * and whether Execute runs; an instance made by the parameterless constructor keeps Installed
 * false. Display text lives in ApplicaionName rather than in the base field, and equality compares
 * path, name, arguments and the control flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// 指定アプリケーションを起動するコマンドボタンです。
	/// </summary>
	public class LaunchApplicationCommandButton : CommandButtonBase
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public LaunchApplicationCommandButton()
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="path">起動アプリケーションまでのファイルパス。</param>
		/// <param name="arguments">起動パラメータ。</param>
		/// <param name="text">登録ボタンに表示する文字列。</param>
		public LaunchApplicationCommandButton(string path, string arguments, string text)
			: this(path, arguments, text, null, null, null, null)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="path">起動アプリケーションまでのファイルパス。</param>
		/// <param name="arguments">起動パラメータ。</param>
		/// <param name="text">登録ボタンに表示する文字列。</param>
		/// <param name="isChangeable">登録ボタンが変更可能かどうか。</param>
		/// <param name="isControlCommand">コントロールボタンかどうか。</param>
		public LaunchApplicationCommandButton(string path, string arguments, string text, bool isChangeable, bool isControlCommand)
			: this(path, arguments, text, null, null, null, null)
		{
			// Runs after the base constructor has set IsChangeable to true, so the passed flag
			// wins.
			this.IsChangeable = isChangeable;
			this.IsControlCommand = isControlCommand;
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="path">起動アプリケーションまでのファイルパス。</param>
		/// <param name="arguments">起動パラメータ。</param>
		/// <param name="text">登録ボタンに表示する文字列。</param>
		/// <param name="normalBitmap">Normalな背景ビットマップ。</param>
		/// <param name="pushedBitmap">Pushedな背景ビットマップ。</param>
		/// <param name="mouseOverBitmap">MouseOverな背景ビットマップ。</param>
		/// <param name="disabledBitmap">Disabledな背景ビットマップ。</param>
		public LaunchApplicationCommandButton(string path, string arguments, string text, Bitmap normalBitmap, Bitmap pushedBitmap, Bitmap mouseOverBitmap, Bitmap disabledBitmap)
			: base(null, normalBitmap, pushedBitmap, mouseOverBitmap, disabledBitmap)
		{
			// Text is assigned before Installed is known; its setter only writes ApplicaionName,
			// so the order does not change the stored name. The default icon stays whenever no
			// icon can be extracted.
			this.Path = path;
			this.Arguments = arguments;
			this.Text = text;
			this.Installed = CheckInstalled(Path);

			//起動先が存在していたら、起動先のアイコンを、存在しなかったら設定されているアイコンをセット
			if(this.Installed)
			{
				Bitmap bitmap = GetIconImage(path);
				if(bitmap != null)
				{
					this.IconBitmap = bitmap;
					this.IconBitmapSource = CreateBitmapSourceFromBitmap(this.IconBitmap);
				}
			}
		}

		/// <summary>
		/// ショートカットファイルの拡張子を取得または設定します。
		/// </summary>
		public static string ShortcutFileExtension { get; set; }

		/// <summary>
		/// アイコンないアプリケーション名を取得または設定する。
		/// </summary>
		public static string NoApplicationName { get; set; }

		/// <summary>
		/// アプリケーションが見つからない時のメッセージダイアログに表示する文字列を取得または設定します。
		/// </summary>
		public static string ApplicationNotFoundMessage { get; set; }

		#region Property

		/// <summary>
		/// ボタンに表示する文字列を取得または設定します。
		/// </summary>
		[XmlIgnore]
		public override string Text
		{
			get
			{
				// The stored name is returned only for an installed target with a non-empty name;
				// otherwise the shared NoApplicationName is shown, so a missing program never
				// displays its saved label.
				if(string.IsNullOrEmpty(this.ApplicaionName) == false && this.Installed)
				{
					return this.ApplicaionName;
				}
				else
				{
					return LaunchApplicationCommandButton.NoApplicationName;
				}
			}
			set
			{
				//値が変更された場合のみ更新
				if((this.ApplicaionName == null && value != null) || (this.ApplicaionName != null && this.ApplicaionName.Equals(value) == false))
				{
					// The name is stored in ApplicaionName, not in the base text field, and the
					// three notifications cover every property derived from it.
					this.ApplicaionName = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Text"));
					OnPropertyChanged(new PropertyChangedEventArgs("ApplicaionName"));
					OnPropertyChanged(new PropertyChangedEventArgs("TextWithoutNewLine"));
				}
			}
		}
		#endregion

		#region Overwrite

		/// <summary>
		/// このオブジェクトの指定オブジェクトに対する等値性を判断します。
		/// </summary>
		/// <param name="obj">このインスタンスと比較するインスタンス。</param>
		/// <returns>等しい場合は true、等しくない場合は false。</returns>
		public override bool Equals(object obj)
		{
			if(obj == null)
			{
				return false;
			}

			// Only another LaunchApplicationCommandButton can be equal. Path is compared ignoring
			// case, while name and arguments are case-sensitive, and two nulls compare equal under
			// string.Compare.
			var target = obj as LaunchApplicationCommandButton;
			if(target == null)
			{
				return false;
			}

			//比較に使用する値は起動パス、起動アプリケーション名、起動引数、コントロールボタン。
			if(string.Compare(target.Path, this.Path, StringComparison.CurrentCultureIgnoreCase) == 0 &&
				string.Compare(target.ApplicaionName, this.ApplicaionName, StringComparison.CurrentCulture) == 0 &&
				string.Compare(target.Arguments, this.Arguments, StringComparison.CurrentCulture) == 0 &&
				target.IsControlCommand == this.IsControlCommand)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 現在のインスタンスのハッシュ コード値を返します。
		/// </summary>
		/// <returns>32 ビット符号付き整数ハッシュ コード。</returns>
		public override int GetHashCode()
		{
			// A null path hashes like an empty string. The path is hashed ignoring case, as Equals
			// compares it.
			string path = this.Path;
			if(path == null)
			{
				path = string.Empty;
			}
			// Buttons that differ only in name, arguments or the control flag share a hash code;
			// Equals still tells them apart.
			return StringComparer.CurrentCultureIgnoreCase.GetHashCode(path);
		}

		/// <summary>
		/// 現在のオブジェクトのコピーを作成します。
		/// 浅いコピーとなります。
		/// </summary>
		/// <returns>現在のオブジェクトのコピー。</returns>
		public new LaunchApplicationCommandButton Clone()
		{
			// MemberwiseClone shares the bitmaps and bitmap sources with the original instead of
			// converting them again.
			return (LaunchApplicationCommandButton)this.MemberwiseClone();
		}

		/// <summary>
		/// クローンを作成します。
		/// </summary>
		/// <returns>クローンインスタンス。</returns>
		protected override object CreateClone()
		{
			// Called through the base Clone; this.Clone here binds to the hiding method above, so
			// cloning through the base type also yields a memberwise copy.
			return this.Clone();
		}
		#endregion

		/// <summary>
		/// アプリケーション名を取得または設定します。
		/// </summary>
		public string ApplicaionName { get; set; }

		/// <summary>
		/// テキストが変更可能かどうかを取得します。
		/// </summary>
		public override bool CanChangeText
		{
			get
			{
				if(this.Installed && this.IsControlCommand == false)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		#region CommonProperty

		/// <summary>
		/// 起動アプリケーションまでのファイルパスを取得または設定します。
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// 起動パラメータを取得または設定します。
		/// </summary>
		public string Arguments { get; set; }

		/// <summary>
		/// 起動アプリケーションがインストールされているかを取得します。
		/// </summary>
		[XmlIgnore]
		public bool Installed { get; private set; }
		#endregion

		#region StaticMethod

		/// <summary>
		/// 起動アプリケーションがインストールされているかを確認します。
		/// </summary>
		/// <param name="path">起動アプリケーションまでのファイルパス。</param>
		/// <returns>存在したらTrue。</returns>
		public static bool CheckInstalled(string path)
		{
			// Null, empty or nonexistent paths count as not installed. Other existing files count
			// as installed unless their extension matches ShortcutFileExtension ignoring case.
			if(string.IsNullOrEmpty(path) || File.Exists(path) == false)
			{
				return false;
			}

			var extension = System.IO.Path.GetExtension(path);
			if(string.Compare(extension, LaunchApplicationCommandButton.ShortcutFileExtension, StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				try
				{
					// For a shortcut the target must be an existing file; a shortcut to a folder
					// counts as not installed because IsTargetFileExists ignores directories.
					var shortcutFileHelper = new ShortcutFileHelper(path);
					if(shortcutFileHelper.IsTargetFileExists == false)
					{
						return false;
					}
				}
				catch
				{
					//アクセス制限等で例外発生した際はステータスは不明だがインストール成否ではないのでFalse。
					return false;
				}
			}
			return true;
		}
		#endregion

		/// <summary>
		/// コマンドを実行します。
		/// </summary>
		public override void Execute()
		{
			//起動アプリケーションのパスがセットされていなかったら、Installed値がtrueなのに起動先が空かもしれないので、BindingState更新のため念のため
			if(string.IsNullOrEmpty(this.Path) || this.Installed == false)
			{
				return;
			}

			// Installed was fixed at construction, so the file is checked again here, and a file
			// removed since then shows ApplicationNotFoundMessage instead of starting.
			if(File.Exists(this.Path) == false)
			{
				MessageBox.Show(LaunchApplicationCommandButton.ApplicationNotFoundMessage);
				return;
			}

			try
			{
				using(Process p = new Process())
				{
					p.StartInfo.FileName = this.Path;
					if(string.IsNullOrEmpty(this.Arguments) == false)
					{
						p.StartInfo.Arguments = this.Arguments;
					}

					// The working directory is the file's own folder, so a program that opens
					// relative paths finds files next to it. Disposing the Process object
					// afterwards does not end the started program, and failures to start are
					// ignored.
					p.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(this.Path);
					p.Start();
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// 指定されたファイルからアイコンを取得します。
		/// </summary>
		/// <param name="path">アイコン情報を取得したいファイルのパス。</param>
		/// <returns>取得したアイコンのBitmap。取得できなかったらnull。</returns>
		private static Bitmap GetIconImage(string path)
		{
			Icon icon = null;
			try
			{
				icon = Icon.ExtractAssociatedIcon(path);
			}
			catch(System.Exception ex)
			{
				System.Console.WriteLine(ex.StackTrace);
			}

			if(icon == null)
			{
				return null;
			}

			// The bitmap is a copy, so the icon's handle is released here.
			using(icon)
			{
				return icon.ToBitmap();
			}
		}
	}
}
