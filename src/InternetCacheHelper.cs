/*
 * Reads the hit-rate counter that the WinINet URL cache keeps for one URL and returns it as an
 * int, or 0 when the URL has no cache entry or either native call fails. The entry has a variable
 * size, so the first native call only learns the size, and the second call fills a buffer of that
 * size.
 */
using System;
using System.Runtime.InteropServices;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
    /// <summary>
    /// InternetCacheHelperクラス
    /// </summary>
    internal static class InternetCacheHelper
    {
        //wininetの定義 -> http://pinvoke.net/default.aspx/wininet/INTERNET_CACHE_ENTRY_INFO.html
        #region wininetの定義 (http://pinvoke.net/default.aspx/wininet/INTERNET_CACHE_ENTRY_INFO.html)
        [StructLayout(LayoutKind.Sequential)]
        public struct INTERNET_CACHE_ENTRY_INFO
        {
            /// <summary>
            /// Sequential layout makes the fields map in order onto the native entry that
            /// PtrToStructure reads from the buffer; with no CharSet given, the string fields
            /// marshal as ANSI pointers.
            /// </summary>
            public uint dwStructSize;
            public string lpszSourceUrlName;
            public string lpszLocalFileName;
            public uint CacheEntryType;
            public uint dwUseCount;
            public uint dwHitRate;
            public uint dwSizeLow;
            public uint dwSizeHigh;
            public FILETIME LastModifiedTime;
            public FILETIME ExpireTime;
            public FILETIME LastAccessTime;
            public FILETIME LastSyncTime;
            public IntPtr lpHeaderInfo;
            public uint dwHeaderInfoSize;
            public string lpszFileExtension;
            public uint dwExemptDelta;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FILETIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }

        [DllImport("wininet.dll", SetLastError = true)]
        static extern bool GetUrlCacheEntryInfo(string lpszUrlName, IntPtr lpCacheEntryInfo,
           out int lpdwCacheEntryInfoBufferSize);
        #endregion

        /// <summary>
        /// ネットワーク上にある画像のアドレスを指定して、その画像を何回
        /// 表示しているかを返す
        /// </summary>
        /// <param name="url">表示回数を取得する対象の画像のアドレス</param>
        /// <returns>表示回数</returns>
        public static int GetDisplayCount(string url)
        {
            int ret = 0;

            int cbBytes = 0;
            // With a null buffer the call cannot return data, but it writes the required byte
            // count into cbBytes; for an uncached URL cbBytes stays 0, and the method returns 0.
            GetUrlCacheEntryInfo(url, IntPtr.Zero, out cbBytes);
            if (cbBytes > 0)
            {
                IntPtr pEntry = IntPtr.Zero;
                try
                {
                    pEntry = Marshal.AllocHGlobal(cbBytes);
                    // The buffer holds the fixed struct followed by the strings it points into, so
                    // it must stay allocated until PtrToStructure has copied them.
                    if (GetUrlCacheEntryInfo(url, pEntry, out cbBytes))
                    {
                        INTERNET_CACHE_ENTRY_INFO entryInfo =
                            (INTERNET_CACHE_ENTRY_INFO)Marshal.PtrToStructure(pEntry, typeof(INTERNET_CACHE_ENTRY_INFO));
                        // The unsigned counter is cast to int, so values above int.MaxValue come
                        // back negative.
                        ret = (int)entryInfo.dwHitRate;
                    }
                }
                finally
                {
                    // pEntry stays zero if AllocHGlobal threw, so only a buffer that was really
                    // allocated is freed; any exception from freeing is swallowed.
                    if (pEntry != IntPtr.Zero)
                    {
                        try
                        {
                            Marshal.FreeHGlobal(pEntry);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            return ret;
        }
    }
}
