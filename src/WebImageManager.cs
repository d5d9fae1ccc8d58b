/*
 * Keeps an on-disk cache of web images keyed by URL, where each entry records the location of a
 * full-size JPEG and a scaled thumbnail JPEG in a folder under the local application data
 * directory. The entries are kept in one XML index file. The singleton loads that index when it is
 * first created. RegisterWebImage queues a URL and bitmap, and a single worker thread drains the
 * queue, writes both files, updates and saves the index, and raises WebImageRegistered. Lookups,
 * removal and saving lock the dictionary, while the queue and the worker-thread reference share a
 * separate lock; Width, Height and KeepAspectRatio are read by the worker when each thumbnail is
 * scaled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
    /// <summary>
    /// Web画像のダウンロード・キャッシュ・キャッシュ状態の確認・キャッシュ削除を行います。
    /// </summary>
    public class WebImageManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private WebImageManager()
        {
            // The cache folder and the index file both sit under LocalApplicationData; the folder
            // is created below if it is missing so that later file writes have a target.
            m_dataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), s_applicationFolderName);
            m_dataFilePath = Path.Combine(m_dataFolderPath, s_dataFileName);
            m_dataDictionary = new Dictionary<string, WebImageFileData>();
            m_registerDataQueue = new Queue<RegisterData>();
            m_registerDataQueueLockObject = new object();
            m_dataDictionaryLockObject = new object();

            if (Directory.Exists(m_dataFolderPath) == false)
            {
                Directory.CreateDirectory(m_dataFolderPath);
            }

            // サイズ情報の初期化
            Width = 160;

            // Width starts at 160 while Height stays 0 and KeepAspectRatio false until set; Load
            // runs last because it fills the dictionary created above.
            Load();
        }

        /// <summary>
        /// ダウンロードしたWeb画像の管理オブジェクト
        /// </summary>
        public static WebImageManager Instance
        {
            get
            {
                // The instance is created, and the index loaded, on first access.
                if (s_instance == null)
                {
                    s_instance = new WebImageManager();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Web画像の横幅
        /// </summary>
        public int Width
        {
            get;
            set;
        }

        /// <summary>
        /// Web画像の高さ
        /// </summary>
        public int Height
        {
            get;
            set;
        }

        /// <summary>
        /// Web画像の拡大・縮小をする場合のアスペクト比を保持するかどうか
        /// </summary>
        public bool KeepAspectRatio
        {
            get;
            set;
        }

        /// <summary>
        /// イメージ情報をロードする
        /// </summary>
        private void Load()
        {
            XmlSerializer xs = new XmlSerializer(typeof(List<WebImageFileData>));
            // A missing index file leaves the cache empty.
            if (File.Exists(m_dataFilePath) == false)
            {
                return;
            }

            // Any read or deserialization failure is swallowed, leaving the cache empty or holding
            // only the entries added before the failure.
            try
            {
                List<WebImageFileData> dataList = null;
                using (FileStream fs = new FileStream(m_dataFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTD processing is prohibited and no resolver is set, so the reader does not
                    // fetch external entities or resources referenced by the file.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(fs, settings))
                    {
                        dataList = xs.Deserialize(reader) as List<WebImageFileData>;
                    }
                }
                if (dataList != null)
                {
                    foreach (WebImageFileData data in dataList)
                    {
                        // Assigning instead of adding means a URL listed twice in the file keeps
                        // the later entry rather than throwing.
                        m_dataDictionary[data.URL] = data;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// イメージ情報を保存する
        /// </summary>
        private void Save()
        {
            // Monitor locks are reentrant, so Save can be called from inside the dictionary lock
            // that RegisterProc and RemoveWebImageFileData already hold.
            lock (m_dataDictionaryLockObject)
            {
                try
                {
                    // 一度、リストに生成してから記録しないと、XMLシリアライザ内で例外発生
                    List<WebImageFileData> dataList = new List<WebImageFileData>(m_dataDictionary.Values);
                    // FileMode.Create truncates the existing index and errors are swallowed, so a
                    // failed write can leave the file short or empty while the in-memory
                    // dictionary stays intact.
                    using (FileStream fs = new FileStream(m_dataFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(List<WebImageFileData>));
                        xs.Serialize(fs, dataList);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Web画像を登録要求する
        /// 登録要求は、非同期に行われる。
        /// 登録が完了すると、WebImageRegisteredイベントが発生する
        /// </summary>
        /// <param name="url"></param>
        /// <param name="bmp"></param>
        public void RegisterWebImage(string url, BitmapSource bmp)
        {
            // Enqueuing and the thread check share a lock with the worker's empty-queue exit, so a
            // request either arrives before the worker sees an empty queue or finds
            // m_registerThread null and starts a new worker; at most one worker runs at a time.
            lock (m_registerDataQueueLockObject)
            {
                m_registerDataQueue.Enqueue(new RegisterData(url, bmp));

                if (m_registerThread == null)
                {
                    m_registerThread = new Thread(RegisterProc);
                    // The thread is not marked as a background thread, so a pending queue keeps
                    // the process alive until it is drained.
                    m_registerThread.Start();
                }
            }
        }

        /// <summary>
        /// 登録プロシージャ
        /// </summary>
        private void RegisterProc()
        {
            while (true)
            {
                // 登録要求の取得
                RegisterData registerData = null;
                lock (m_registerDataQueueLockObject)
                {
                    if (m_registerDataQueue.Count <= 0)
                    {
                        // Clearing the reference under the same lock as the empty check lets the
                        // next RegisterWebImage call start a fresh thread.
                        m_registerThread = null;
                        break;
                    }

                    registerData = m_registerDataQueue.Dequeue();
                }

                // ファイルパス
                WebImageFileData fileData = null;
                lock (m_dataDictionaryLockObject)
                {
                    // An existing entry for the URL is reused, so registering the same URL again
                    // overwrites its existing image and thumbnail files.
                    m_dataDictionary.TryGetValue(registerData.URL, out fileData);
                }
                if (fileData == null)
                {
                    // 画像ファイル名の生成
                    string imagePath = string.Empty;
                    do
                    {
                        // Random names are regenerated until no file with that name exists in the
                        // cache folder.
                        imagePath = Path.Combine(m_dataFolderPath, Path.GetRandomFileName() + ".jpg");
                    } while (File.Exists(imagePath));

                    // サムネイルファイル名の生成
                    string thumbnailPath = string.Empty;
                    do
                    {
                        thumbnailPath = Path.Combine(m_dataFolderPath, Path.GetRandomFileName() + ".jpg");
                    } while (File.Exists(thumbnailPath));

                    // 画像パス設定
                    fileData = new WebImageFileData(registerData.URL, imagePath, thumbnailPath);
                }

                // 画像保存
                // (拡大後の画像をJPEG形式でセーブすると、画質劣化が目立つため、オリジナルの画像をキャッシュする。)
                try
                {
                    JpegBitmapEncoder encode = new JpegBitmapEncoder();
                    // The bitmap is read on this worker thread, and WPF throws for a non-frozen
                    // bitmap owned by another thread, which the catch below turns into a skipped
                    // request.
                    encode.Frames.Add(BitmapFrame.Create(registerData.Image));
                    encode.QualityLevel = 100;
                    using (FileStream fs = new FileStream(fileData.Path, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        encode.Save(fs);
                    }
                }
                catch
                {
                    // Skipping here leaves the index unchanged and raises no event for this
                    // request.
                    continue;
                }

                // サムネイル画像記録
                try
                {
                    // The thumbnail is scaled from the original with the current Width, Height and
                    // KeepAspectRatio, so changing them affects only images registered afterwards.
                    BitmapSource bmpThumbnail = ThumbnailLoader.GetScaleTransformedBitmap(registerData.Image, Width, Height, KeepAspectRatio);
                    JpegBitmapEncoder encodeThumbnail = new JpegBitmapEncoder();
                    encodeThumbnail.Frames.Add(BitmapFrame.Create(bmpThumbnail));
                    encodeThumbnail.QualityLevel = 100;
                    using (FileStream fs = new FileStream(fileData.ThumbnailPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        encodeThumbnail.Save(fs);
                    }
                }
                catch
                {
                    // A thumbnail failure also skips the request, although the full-size image has
                    // already been written.
                    continue;
                }

                // The entry is stored and the whole index rewritten under one lock; Save re-enters
                // the lock this code already holds.
                lock (m_dataDictionaryLockObject)
                {
                    m_dataDictionary[fileData.URL] = fileData;
                    Save();
                }

                // イベント発生
                OnWebImageRegistered(new WebImageRegisteredEventArgs(fileData));
            }
        }

        /// <summary>
        /// Web画像の情報を取得する
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <returns>WebImageがキャッシュされているかどうか</returns>
        public bool GetWebImageFileData(string url, out WebImageFileData data)
        {
            bool retValue = false;
            lock (m_dataDictionaryLockObject)
            {
                // Returns the same WebImageFileData instance held in the dictionary, not a copy;
                // data is null when the URL is absent.
                retValue = m_dataDictionary.TryGetValue(url, out data);
            }
            return retValue;
        }

        /// <summary>
        /// Web画像がキャッシュされているかどうかを確認する
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool IsWebImageExists(string url)
        {
            bool retValue = false;
            lock (m_dataDictionaryLockObject)
            {
                // A true result only means the index has an entry; the image files themselves are
                // not checked.
                retValue = m_dataDictionary.ContainsKey(url);
            }
            return retValue;
        }

        /// <summary>
        /// Web画像のキャッシュを削除する
        /// </summary>
        /// <param name="url"></param>
        public void RemoveWebImageFileData(string url)
        {
            WebImageFileData fileData;
            lock (m_dataDictionaryLockObject)
            {
                // An unknown URL leaves everything unchanged.
                if (m_dataDictionary.TryGetValue(url, out fileData))
                {
                    try
                    {
                        // The entry is removed and the index saved inside their own catch, so file
                        // deletion below is still attempted if saving fails; File.Delete does not
                        // throw for a file that is already gone.
                        m_dataDictionary.Remove(url);
                        Save();
                    }
                    catch
                    {
                    }

                    try
                    {
                        File.Delete(fileData.Path);
                        File.Delete(fileData.ThumbnailPath);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Web画像が登録された時のイベント
        /// </summary>
        public event EventHandler<WebImageRegisteredEventArgs> WebImageRegistered;

        /// <summary>
        /// Web画像が登録されたイベントを発行する
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnWebImageRegistered(WebImageRegisteredEventArgs e)
        {
            // Handlers run on the worker thread started by RegisterWebImage, not on the caller's
            // thread, so code that touches WPF elements has to go through their Dispatcher.
            if (WebImageRegistered != null)
            {
                WebImageRegistered(this, e);
            }
        }

        /// <summary>
        /// シングルトンオブジェクト
        /// </summary>
        private static WebImageManager s_instance;

        /// <summary>
        /// アプリケーション用フォルダ名
        /// </summary>
        private static readonly string s_applicationFolderName = @"Pelvitia\TouchLauncher";

        /// <summary>
        /// Web画像情報ファイルのファイル名
        /// </summary>
        private static readonly string s_dataFileName = "WebImages.dat";

        /// <summary>
        /// ダウンロードしたWeb画像の情報
        /// </summary>
        private Dictionary<string, WebImageFileData> m_dataDictionary;

        /// <summary>
        /// 登録要求したデータキュー
        /// </summary>
        private Queue<RegisterData> m_registerDataQueue;

        /// <summary>
        /// 登録スレッド
        /// </summary>
        private Thread m_registerThread;

        /// <summary>
        /// 登録要求したデータのロック用オブジェクト
        /// </summary>
        private object m_registerDataQueueLockObject;

        /// <summary>
        /// ダウンロードしたWeb画像の情報のロック用オブジェクト
        /// </summary>
        private object m_dataDictionaryLockObject;

        /// <summary>
        /// キャッシュ用データフォルダ
        /// </summary>
        private string m_dataFolderPath;

        /// <summary>
        /// Web画像情報ファイルのフルパス
        /// </summary>
        private string m_dataFilePath;

        /// <summary>
        /// 登録要求データ
        /// </summary>
        private class RegisterData
        {
            /// <summary>
            /// データにアクセスするためのURL
            /// </summary>
            public string URL { get; private set; }

            /// <summary>
            /// 登録要求データ
            /// </summary>
            public BitmapSource Image { get; private set; }

            /// <summary>
            /// 要求データの生成
            /// </summary>
            /// <param name="url"></param>
            /// <param name="image"></param>
            public RegisterData(string url, BitmapSource image)
            {
                // Holds the URL and bitmap until the worker dequeues them.
                URL = url;
                Image = image;
            }
        }
    }

    /// <summary>
    /// Web画像の情報
    /// </summary>
    public class WebImageFileData
    {
        /// <summary>
        /// Web画像の情報
        /// </summary>
        public WebImageFileData() : this(string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Web画像の情報
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        /// <param name="thumbnailPath"></param>
        public WebImageFileData(string url, string path, string thumbnailPath)
        {
            // The parameterless constructor routes here with empty strings, which gives
            // XmlSerializer a way to create instances before setting the properties from the index
            // file.
            URL = url;
            Path = path;
            ThumbnailPath = thumbnailPath;
        }

        /// <summary>
        /// URL
        /// </summary>
        public string URL
        {
            // This value is the dictionary key used by WebImageManager.
            get;
            set;
        }

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// サムネイルファイルパス
        /// </summary>
        public string ThumbnailPath
        {
            get;
            set;
        }
    }

    /// <summary>
    /// WebImageが登録された時のイベント情報
    /// </summary>
    public class WebImageRegisteredEventArgs : EventArgs
    {
        /// <summary>
        /// WebImageの情報を指定して、WebImageが登録された時のイベント情報を生成する
        /// </summary>
        /// <param name="imageData">登録されたWebImageのファイル情報</param>
        public WebImageRegisteredEventArgs(WebImageFileData imageData)
        {
            // Carries the same instance that is stored in the cache dictionary.
            ImageData = imageData;
        }

        /// <summary>
        /// 登録されたWebImageのファイル情報
        /// </summary>
        public WebImageFileData ImageData
        {
            get;
            private set;
        }
    }
}
