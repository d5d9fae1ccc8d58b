/*
 * Holds the shared state of a launcher button: display text, edit flags, and an icon plus four
 * background images (normal, pushed, mouse-over, disabled), each kept both as a GDI+ Bitmap and as
 * a frozen WPF BitmapSource made by CreateBitmapSourceFromBitmap. InitializeClass stores
 * class-wide default images, and each constructor copies those defaults into any slot whose
 * argument is null, so InitializeClass has to run before buttons are built. Subclasses supply
 * execution, text editability and cloning, and changes to Text raise PropertyChanged so WPF
 * bindings refresh. XmlInclude lets XmlSerializer handle the two derived button types, while Text
 * and every image property carry XmlIgnore.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// コマンドボタンの型を表します。
	/// </summary>
	[XmlInclude( typeof( ActionCommandButton ) )]
	[XmlInclude( typeof( LaunchApplicationCommandButton ) )]
	public abstract class CommandButtonBase : INotifyPropertyChanged, ICloneable
	{
		/// <summary>
		/// テキスト。
		/// </summary>
		private string m_text;

		#region StaticMember

		/// <summary>
		/// アイコンのビットマップ。
		/// </summary>
		private static Bitmap s_defaultIconBitmap;

		/// <summary>
		/// Normalな背景画像のビットマップ。
		/// </summary>
		private static Bitmap s_normalBackgroundBitmap;

		/// <summary>
		/// Pushedな背景画像のビットマップ。
		/// </summary>
		private static Bitmap s_pushedBackgroundBitmap;

		/// <summary>
		/// MouseOverな背景画像のビットマップ。
		/// </summary>
		private static Bitmap s_mouseOverBackgroundBitmap;

		/// <summary>
		/// Disableな背景画像のビットマップ。
		/// </summary>
		private static Bitmap s_disabledBackgroundBitmap;

		/// <summary>
		/// アイコンのビットマップソース。
		/// </summary>
		private static BitmapSource s_defaultIconBitmapSource;

		/// <summary>
		/// Normalな背景画像のビットマップソース。
		/// </summary>
		private static BitmapSource s_normalBackgroundBitmapSource;

		/// <summary>
		/// Pushedな背景画像のビットマップソース。
		/// </summary>
		private static BitmapSource s_pushedBackgroundBitmapSource;

		/// <summary>
		/// MouseOverな背景画像のビットマップ。
		/// </summary>
		private static BitmapSource s_mouseOverBackgroundBitmapSource;

		/// <summary>
		/// Disableな背景画像のビットマップソース。
		/// </summary>
		private static BitmapSource s_disabledBackgroundBitmapSource;

		#endregion

		/// <summary>
		/// コントロールのテキストが変更可能かどうかを取得します。
		/// </summary>
		public abstract bool CanChangeText { get; }

		/// <summary>
		/// コマンドを実行します。
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// クローンを作成する。
		/// </summary>
		/// <returns>クローンインスタンス。</returns>
		protected abstract object CreateClone();

		#region ComImport

		/// <summary>
		/// 指定されたビットマップ バッファのハンドルを解放し、そのバッファに使われていたすべてのシステム リソースを再利用できるようにします。
		/// </summary>
		/// <param name="hObject">ビットマップハンドル。</param>
		/// <returns>成功ならTrue。</returns>
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		#endregion

		/// <summary>
		/// コンストラクタです。
		/// 一切の引数を指定しない場合はデフォルトのグラフィックを設定した状態で初期化を行います。
		/// </summary>
		protected CommandButtonBase()
			: this(null, null, null, null, null)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="iconBitmap">アイコンのビットマップ。</param>
		/// <param name="normalBitmap">Normalな背景ビットマップ。</param>
		/// <param name="pushedBitmap">Pushedな背景ビットマップ。</param>
		/// <param name="mouseOverBitmap">MOuseOverな背景ビットマップ。</param>
		/// <param name="disabledBitmap">Disabledな背景ビットマップ。</param>
		protected CommandButtonBase(Bitmap iconBitmap, Bitmap normalBitmap, Bitmap pushedBitmap, Bitmap mouseOverBitmap, Bitmap disabledBitmap)
		{
			// A caller-supplied image gets its own converted BitmapSource, while a null one falls
			// back to the static default pair. The defaults are copied by reference at this
			// moment, so a later InitializeClass call does not change buttons already built, and
			// before the first call these slots end up null.
			if(iconBitmap != null)
			{
				this.IconBitmap = iconBitmap;
				this.IconBitmapSource = CreateBitmapSourceFromBitmap(this.IconBitmap);
			}
			else
			{
				this.IconBitmap = s_defaultIconBitmap;
				this.IconBitmapSource = s_defaultIconBitmapSource;
			}

			if(normalBitmap != null)
			{
				this.NormalBackgroundBitmap = normalBitmap;
				this.NormalBackgroundBitmapSource = CreateBitmapSourceFromBitmap(this.NormalBackgroundBitmap);
			}
			else
			{
				this.NormalBackgroundBitmap = s_normalBackgroundBitmap;
				this.NormalBackgroundBitmapSource = s_normalBackgroundBitmapSource;
			}

			if(pushedBitmap != null)
			{
				this.PushedBackgroundBitmap = pushedBitmap;
				this.PushedBackgroundBitmapSource = CreateBitmapSourceFromBitmap(this.PushedBackgroundBitmap);
			}
			else
			{
				this.PushedBackgroundBitmap = s_pushedBackgroundBitmap;
				this.PushedBackgroundBitmapSource = s_pushedBackgroundBitmapSource;
			}

			if(mouseOverBitmap != null)
			{
				this.MouseOverBackgroundBitmap = mouseOverBitmap;
				this.MouseOverBackgroundBitmapSource = CreateBitmapSourceFromBitmap(this.MouseOverBackgroundBitmap);
			}
			else
			{
				this.MouseOverBackgroundBitmap = s_mouseOverBackgroundBitmap;
				this.MouseOverBackgroundBitmapSource = s_mouseOverBackgroundBitmapSource;
			}

			if(disabledBitmap != null)
			{
				this.DisabledBackgroundBitmap = disabledBitmap;
				this.DisabledBackgroundBitmapSource = CreateBitmapSourceFromBitmap(this.DisabledBackgroundBitmap);
			}
			else
			{
				this.DisabledBackgroundBitmap = s_disabledBackgroundBitmap;
				this.DisabledBackgroundBitmapSource = s_disabledBackgroundBitmapSource;
			}

			// Set last and unconditionally; subclass constructors that take an isChangeable flag
			// overwrite it after this base constructor returns.
			this.IsChangeable = true;
		}

		/// <summary>
		/// 静的な初期化を実行します。
		/// </summary>
		/// <param name="defaultIconBitmap">デフォルトのアイコンビットマップ。</param>
		/// <param name="normalBitmap">Normalな背景ビットマップ。</param>
		/// <param name="pushedBitmap">Pushedな背景ビットマップ。</param>
		/// <param name="mouseOverBitmap">MouseOverな背景ビットマップ。</param>
		/// <param name="disabledBitmap">Disabledな背景ビットマップ。</param>
		public static void InitializeClass(Bitmap defaultIconBitmap, Bitmap normalBitmap, Bitmap pushedBitmap, Bitmap mouseOverBitmap, Bitmap disabledBitmap)
		{
			// The raw bitmaps are stored first and then each is converted once, so every button
			// built with null arguments shares the same frozen BitmapSource instead of converting
			// per instance. A null bitmap yields a null source, because
			// CreateBitmapSourceFromBitmap returns null for it.
			s_defaultIconBitmap = defaultIconBitmap;
			s_normalBackgroundBitmap = normalBitmap;
			s_pushedBackgroundBitmap = pushedBitmap;
			s_mouseOverBackgroundBitmap = mouseOverBitmap;
			s_disabledBackgroundBitmap = disabledBitmap;

			s_defaultIconBitmapSource = CreateBitmapSourceFromBitmap(s_defaultIconBitmap);
			s_normalBackgroundBitmapSource = CreateBitmapSourceFromBitmap(s_normalBackgroundBitmap);
			s_pushedBackgroundBitmapSource = CreateBitmapSourceFromBitmap(s_pushedBackgroundBitmap);
			s_mouseOverBackgroundBitmapSource = CreateBitmapSourceFromBitmap(s_mouseOverBackgroundBitmap);
			s_disabledBackgroundBitmapSource = CreateBitmapSourceFromBitmap(s_disabledBackgroundBitmap);
		}
		
		#region CommonProperty

		/// <summary>
		/// テキストを取得または設定します。
		/// </summary>
		[XmlIgnore]
		public virtual string Text
		{
			get
			{
				return this.m_text;
			}
			set
			{
				//値が変更された場合のみ更新
				if((this.m_text == null && value != null) || (this.m_text != null && this.m_text.Equals(value) == false))
				{
					// Reached when the value goes from null to text, or from text to anything
					// different, including null; null to null and equal strings (compared
					// ordinally) raise no events.
					this.m_text = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Text"));
					// TextWithoutNewLine is computed from Text, so its bindings are notified in
					// the same step.
					OnPropertyChanged(new PropertyChangedEventArgs("TextWithoutNewLine"));
				}
			}
		}

		/// <summary>
		/// 改行を取り除いたテキスト。
		/// </summary>
		public string TextWithoutNewLine
		{
			get
			{
				if(string.IsNullOrEmpty(this.Text))
				{
					return this.Text;
				}

				// Each character of Environment.NewLine is removed on its own, so on Windows both
				// the CR LF pair and any lone CR or LF disappear: "a\r\nb\nc" becomes "abc". Null
				// and empty text are returned unchanged.
				var newLines = Environment.NewLine.ToCharArray();
				var result = this.Text;
				foreach(char c in newLines)
				{
					result = result.Replace(c.ToString(), string.Empty);
				}
				return result;
			}
		}

		/// <summary>
		/// テキスト変更可能かどうかを取得または設定します。
		/// </summary>
		public bool IsChangeable { get; set; }

		/// <summary>
		/// コントロールコマンドかを取得または設定します
		/// </summary>
		public bool IsControlCommand { get; set; }

		/// <summary>
		/// アイコンのビットマップ。
		/// </summary>
		[XmlIgnore]
		public Bitmap IconBitmap { get; protected set; }

		/// <summary>
		/// アイコンのビットマップ。
		/// </summary>
		[XmlIgnore]
		public BitmapSource IconBitmapSource { get; protected set; }

		/// <summary>
		/// Normalな背景画像のビットマップ。
		/// </summary>
		[XmlIgnore]
		public Bitmap NormalBackgroundBitmap { get; protected set; }

		/// <summary>
		/// Normalな背景画像のビットマップ。
		/// </summary>
		[XmlIgnore]
		public BitmapSource NormalBackgroundBitmapSource { get; protected set; }

		/// <summary>
		/// Pushedな背景画像のビットマップ。
		/// </summary>
		[XmlIgnore]
		public Bitmap PushedBackgroundBitmap { get; protected set; }

		/// <summary>
		/// Pushedな背景画像のビットマップ。
		/// </summary>
		[XmlIgnore]
		public BitmapSource PushedBackgroundBitmapSource { get; protected set; }

		/// <summary>
		/// MouseOverな背景画像のビットマップ。
		/// </summary>
		[XmlIgnore]
		public Bitmap MouseOverBackgroundBitmap { get; protected set; }

		/// <summary>
		/// MouseOverな背景画像のビットマップ。
		/// </summary>
		[XmlIgnore]
		public BitmapSource MouseOverBackgroundBitmapSource { get; protected set; }

		/// <summary>
		/// Disabledな背景画像のビットマップ。
		/// </summary>
		[XmlIgnore]
		public Bitmap DisabledBackgroundBitmap { get; protected set; }

		/// <summary>
		/// Disabledな背景画像のビットマップ。
		/// </summary>
		[XmlIgnore]
		public BitmapSource DisabledBackgroundBitmapSource { get; protected set; }
		#endregion

		#region INotifyPropertyChanged メンバ
		/// <summary>
		/// プロパティが変更された時に発生します。
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// プロパティが変更された時に発生します。
		/// </summary>
		/// <param name="e">プロパティ変更イベントハンドラ引数。</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// The handler is read once into a local, so a subscriber leaving between the null
			// check and the call cannot cause a NullReferenceException.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if(handler != null)
			{
				handler(this, e);
			}
		}
		#endregion

		/// <summary>
		/// クローンを作成します。
		/// </summary>
		/// <returns>クローンインスタンス。</returns>
		public CommandButtonBase Clone()
		{
			// Dispatches to the subclass's CreateClone; the cast throws InvalidCastException if an
			// override returns something that is not a CommandButtonBase.
			return (CommandButtonBase)this.CreateClone();
		}

		/// <summary>
		/// クローンを作成します。
		/// </summary>
		/// <returns>クローンインスタンス。</returns>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#region StaticMethod

		/// <summary>
		/// Drawing.BitmapからMedia.Imaging.BitmapSourceへ変換を行います。
		/// </summary>
		/// <param name="bitmap">変換を行いたいBitmap。</param>
		/// <returns>WPF用BitmapSource。</returns>
		public static BitmapSource CreateBitmapSourceFromBitmap(Bitmap bitmap)
		{
			// Null passes through as null, which is how unset default slots stay null instead of
			// failing.
			if(bitmap == null)
			{
				return null;
			}

			IntPtr hbitmap = IntPtr.Zero;
			BitmapSource source = null;
			try
			{
				// GetHbitmap creates a new GDI bitmap handle that the garbage collector does not
				// free; the finally block releases it with DeleteObject even when the conversion
				// throws, so repeated conversions do not use up GDI handles.
				hbitmap = bitmap.GetHbitmap();
				source = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
				// Freezing makes the source immutable, which lets the many buttons share it and
				// lets it be used from threads other than the one that created it.
				source.Freeze();
			}
			finally
			{
				if(hbitmap != IntPtr.Zero)
				{
					DeleteObject(hbitmap);
				}
			}
			return source;
		}

		#endregion
	}
}
