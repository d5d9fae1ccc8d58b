/*
 * Decodes image files into scaled, frozen bitmaps on one background thread, then reports each
 * result and finally completion on the synchronization context that asked for the load.
 * LoadThumbnail replaces the pending queue under a lock. If a thread is already running, that
 * thread goes on with the new list; otherwise a new thread starts. The worker takes one path at a
 * time, posts a progress event for each file and sleeps between files. When it ends it posts a
 * callback that, on the requesting thread, clears the thread reference and either restarts for
 * leftover work or raises the completed event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	class ThumbnailLoader
	{
		#region イベント

		public event EventHandler<LoadThumbnailProgressChangedEventArgs> LoadThumbnailProgressChanged;
		public event EventHandler<AsyncCompletedEventArgs> LoadThumbnailCompleted;

		#endregion

		#region メンバ変数

		private SendOrPostCallback m_loadThumbnailProgressChangedCallback;
		private SendOrPostCallback m_loadThumbnailCompletedCallback;

		/// <summary>
		/// Captured on the calling thread in LoadThumbnail. The cast expects that thread's current
		/// context to be a WPF dispatcher context, and every post from the worker goes through it.
		/// </summary>
		private DispatcherSynchronizationContext m_requestingContext;
		private Thread m_loadThread;
		/// <summary>
		/// 0 means keep loading and 1 means stop. It is only touched through Interlocked, so writes
		/// from the requesting thread reach the worker.
		/// </summary>
		private long m_stopLoading;
		/// <summary>
		/// Guards m_workQueue, which both the requesting thread and the worker modify.
		/// </summary>
		private object m_syncObject;
		private Queue<string> m_workQueue;

		#endregion

		#region コンストラクタ

		public ThumbnailLoader()
		{
			//コールバックデリゲートを初期化
			InitializeCallbackDelegate();

			m_syncObject = new object();
			m_workQueue = new Queue<string>();
		}

		//コールバックデリゲートを初期化
		private void InitializeCallbackDelegate()
		{
			m_loadThumbnailProgressChangedCallback = LoadThumbnailProgressChangedCallback;
			m_loadThumbnailCompletedCallback = LoadThumbnailCompletedCallback;
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// スレッドが動作中かどうかを取得。
		/// </summary>
		public bool IsBusy
		{
			get
			{
				//スレッドがあるならtrueを返す。
				if (m_loadThread != null)
				{
					// Stays non-null from thread start until the completion callback or
					// CancelLoadThumbnail clears it. This stays true briefly after the worker
					// exits, until its posted completion has run.
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// サムネイル画像の幅。
		/// 0にするとオリジナル画像の幅が適用される。
		/// </summary>
		public int Width
		{
			get;
			set;
		}

		/// <summary>
		/// サムネイル画像の高さ。
		/// 0にするとオリジナル画像の高さが適用される。
		/// </summary>
		public int Height
		{
			get;
			set;
		}

		/// <summary>
		/// 縦横比を維持するかどうか。
		/// </summary>
		public bool KeepAspectRatio
		{
			get;
			set;
		}
		#endregion

		#region メソッド

		public void LoadThumbnail(IList<string> imageFiles)
		{
			lock (m_syncObject)
			{
				//キューの中身をクリア
				m_workQueue.Clear();

				//キューに積む
				foreach (string file in imageFiles)
				{
					m_workQueue.Enqueue(file);
				}

				//スレッドが動作中なら、動作を継続
				if (IsBusy)
				{
					// The running worker sees the new queue on its next dequeue. Resetting the
					// flag also undoes an earlier CancelLoadThumbnailAsync, so that worker keeps
					// going.
					Interlocked.Exchange(ref m_stopLoading, 0);
					return;
				}
			}

			//コンテキスト取得
			m_requestingContext = (DispatcherSynchronizationContext)SynchronizationContext.Current;

			//要求がなければ終了
			if (m_workQueue.Count <= 0)
			{
				// With an empty list and no running thread, nothing starts and no completed event
				// is raised.
				return;
			}

			//スレッドを開始
			StartLoadingThread();
		}

		/// <summary>
		/// スレッドを開始する。
		/// </summary>
		private void StartLoadingThread()
		{
			Interlocked.Exchange(ref m_stopLoading, 0);

			// A new thread is created for every start; a thread is never reused after it exits.
			m_loadThread = new Thread(new ThreadStart(LoadThumbnailProc));
			m_loadThread.Start();
		}

		/// <summary>
		/// サムネイルの読み込みを中止する。
		/// </summary>
		public void CancelLoadThumbnail()
		{
			//スレッドがなければ、処理しない。
			if (m_loadThread == null)
			{
				return;
			}

			// Join below blocks the caller until the worker finishes its current file and exits.
			// The completion that worker posts is then ignored, because m_loadThread no longer
			// refers to it.
			Interlocked.Exchange(ref m_stopLoading, 1);

			//終了するまで待つ
			m_loadThread.Join();

			m_loadThread = null;
		}

		/// <summary>
		/// サムネイルの読み込みを中止する(非同期)。
		/// </summary>
		public void CancelLoadThumbnailAsync()
		{
			// Returns at once. The worker stops after its current file, and its completion
			// callback then raises the completed event with Cancelled set and no restart.
			Interlocked.Exchange(ref m_stopLoading, 1);
		}

		/// <summary>
		/// 画像一覧を読み込むスレッドのループ。
		/// </summary>
		private void LoadThumbnailProc()
		{
			Exception exception = null;

			bool isCanceled = false;
			try
			{
				while(true)
				{
					string currentFilename = string.Empty;

					//キューが空かチェック
					lock(m_syncObject)
					{
						if (m_workQueue.Count <= 0)
						{
							// The normal end of a run: the queue was found empty under the lock.
							break;
						}

						//キューから取り出す
						currentFilename = m_workQueue.Dequeue();
					}

					//サムネイルを取得
					Exception error = null;
					BitmapSource currentBitmap = null;

					try
					{
						//サムネイルを取得、Freeze
						currentBitmap = GetThumbnail(currentFilename, Width, Height, KeepAspectRatio);
						// Freezing lets the bitmap be read on the requesting thread after it is
						// posted there.
						currentBitmap.Freeze();

					}
					catch(Exception ex)
					{
						// A failed file does not stop the loop. Its exception travels in that
						// file's progress event instead.
						error = ex;
					}

					//キャンセルの要求を受けており、
					//かつキャンセル可能な状態なら、
					//プロセスをキャンセルして終了する。
					if (Interlocked.Read(ref m_stopLoading) == 1)
					{
						// Checked before posting, so a cancelled run does not report the file it
						// has just decoded.
						isCanceled = true;
						break;
					}

					//サムネイルを通知
					LoadThumbnailProgressChangedEventArgs e = new LoadThumbnailProgressChangedEventArgs(1, null, currentFilename, currentBitmap, error);
					// Post is asynchronous, so the worker does not wait for the handlers before
					// moving on to the next file.
					m_requestingContext.Post(m_loadThumbnailProgressChangedCallback, e);

					//キャンセルの要求を受けており、
					//かつキャンセル可能な状態なら、
					//プロセスをキャンセルして終了する。
					if (Interlocked.Read(ref m_stopLoading) == 1)
					{
						isCanceled = true;
						break;
					}

					// Pauses about 100 ms between files, so each file adds at least that much to a
					// run.
					Thread.Sleep(100);
				}
			}
			catch(Exception ex)
			{
				// An exception from outside the per-file try, such as from Post, ends the run and
				// becomes the completion's Error.
				exception = ex;
			}

			FinishLoadingThumbnail(exception, isCanceled);
		}

		public static BitmapSource GetThumbnail(string path, int width, int height, bool keepAspectRatio)
		{
			//オリジナル画像を取得
			BitmapSource original = null;

			//出力するサムネイル画像
			BitmapSource thumbnail = null;

			//スケーリングのためのビットマップを生成
			using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				// IgnoreImageCache forces a fresh decode. Only frame 0 is used, so a multi-frame
				// file gives its first frame. The FileShare flags let other processes write or
				// delete the file while it is open.
				BitmapDecoder decoder = BitmapDecoder.Create(fileStream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.Default);
				original = decoder.Frames[0];

				//スケーリング！
				thumbnail = GetScaleTransformedBitmap(original, width, height, keepAspectRatio);
			}

			// The file stream is already closed here. The bitmap stays usable because
			// GetScaleTransformedBitmap returns a frame loaded fully into memory.
			return thumbnail;
		}

		public static BitmapSource GetScaleTransformedBitmap(BitmapSource source, int width, int height, bool keepAspectRatio)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			int resizedWidth = width;
			int resizedHeight = height;

			//縦横比を維持する場合
			if (resizedWidth != 0 && resizedHeight != 0 && keepAspectRatio)
			{
				//高さを合わせる
				double xScale = (double)resizedWidth / source.PixelWidth;
				double yScale = (double)resizedHeight / source.PixelHeight;

				if (xScale < yScale)
				{
					resizedHeight = (int)(source.PixelHeight * xScale);
				}
				else
				{
					resizedWidth = (int)(source.PixelWidth * yScale);
				}
			}

			//幅が無指定の場合
			if (resizedWidth == 0)
			{
				// A zero width scales with the requested height, or stays at the original width if
				// the height is also zero. For example, a 400x300 source with height 150 gives
				// yScale 0.5 and a width of 200.
				double yScale = 1.0;

				//高さが指定されている場合
				if (height != 0)
				{
					yScale = (double)height / source.PixelHeight;
				}

				resizedWidth = (int)(source.PixelWidth * yScale);
			}

			//高さが無指定の場合
			if (resizedHeight == 0)
			{
				double xScale = 1.0;

				//幅が指定されている場合
				if (width != 0)
				{
					xScale = (double)width / source.PixelWidth;
				}

				// If both sizes are zero, each scale stays 1.0 and the original size is kept.
				resizedHeight = (int)(source.PixelHeight * xScale);
			}

			double wratio = (double)resizedWidth / source.PixelWidth;
			double hratio = (double)resizedHeight / source.PixelHeight;

			//サイズが変化している場合のみ、スケーリング
			BitmapSource ret = source;
			// An exact 1.0 in both directions skips the transform. Truncation to int can still
			// leave a ratio a little below 1 (for example 0.998), and that is then scaled.
			if (wratio != 1.0 || hratio != 1.0)
			{
				TransformedBitmap transformBmp = new TransformedBitmap();
				transformBmp.BeginInit();
				transformBmp.Source = source;
				transformBmp.Transform = new ScaleTransform(wratio, hratio);
				transformBmp.EndInit();
				ret = transformBmp;
			}

			// Re-encodes as BMP into memory and decodes with OnLoad, so the result holds its own
			// pixels and no longer depends on the source or the stream. This happens even when no
			// scaling took place.
			BmpBitmapEncoder encoder = new BmpBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(ret));

			using(MemoryStream stream = new MemoryStream())
			{
				encoder.Save(stream);
				stream.Seek(0, SeekOrigin.Begin);
				ret = BitmapFrame.Create(stream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
			}

			return ret;
		}



		/// <summary>
		/// 一覧の読み込みスレッドの終了。
		/// </summary>
		/// <param name="exception">発生した例外。</param>
		/// <param name="canceled">キャンセルされた場合は true。</param>
		private void FinishLoadingThumbnail(Exception exception, bool canceled)
		{
			// The finishing thread is the user state, so the callback can tell a stale run apart.
			AsyncCompletedEventArgs e = new AsyncCompletedEventArgs(exception, canceled, Thread.CurrentThread);
			// Posted, not invoked, so the completion runs on the requesting thread after every
			// progress post this worker made before it.
			m_requestingContext.Post(m_loadThumbnailCompletedCallback, e);
		}

		/// <summary>
		/// サムネイルの読み込みの進捗が変化したことを通知する。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnLoadThumbnailProgressChanged(LoadThumbnailProgressChangedEventArgs e)
		{
			if (LoadThumbnailProgressChanged != null)
			{
				LoadThumbnailProgressChanged(this, e);
			}
		}

		/// <summary>
		/// サムネイルの読み込みの進捗を通知するコールバック。
		/// </summary>
		/// <param name="state"></param>
		private void LoadThumbnailProgressChangedCallback(object state)
		{
			OnLoadThumbnailProgressChanged(state as LoadThumbnailProgressChangedEventArgs);
		}

		/// <summary>
		/// 非同期処理の完了を通知する。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnLoadThumbnailCompleted(AsyncCompletedEventArgs e)
		{
			if (LoadThumbnailCompleted != null)
			{
				LoadThumbnailCompleted(this, e);
			}
		}

		/// <summary>
		/// サムネイルの読み込み完了のコールバック。
		/// </summary>
		/// <param name="state"></param>
		private void LoadThumbnailCompletedCallback(object state)
		{
			// Runs on the requesting thread. A run that CancelLoadThumbnail already joined and
			// cleared is ignored, as a newer thread may be running. Otherwise the thread is marked
			// finished first, so a restart below can create a new one.
			if ((state as AsyncCompletedEventArgs).UserState != m_loadThread)
			{
				return;
			}
			m_loadThread = null;

			//キューにまだ要求が積まれていたら、再開。
			if (m_workQueue.Count > 0 && Interlocked.Read(ref m_stopLoading) == 0)
			{
				// Picks up paths queued by LoadThumbnail after the worker found the queue empty
				// but before this callback ran. IsBusy was still true then, so nothing else would
				// start them.
				StartLoadingThread();
				return;
			}

			// Raised only when no restart happened, so a chain of restarts ends in a single
			// completed event.
			OnLoadThumbnailCompleted(state as AsyncCompletedEventArgs);
		}

		#endregion
	}
}
