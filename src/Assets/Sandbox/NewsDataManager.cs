/*
 * Keeps one persistent manager that loads a JSON list of news items, keeps those whose category
 * index is 1 to 3, and caches them with a ticker string built from their titles. The static
 * accessors create the manager on first use and start a download if none has completed. Because
 * the download runs as a coroutine, callers may get null or an empty ticker until it finishes and
 * NewsReciever objects are told to refresh. Update downloads again every 300 seconds of real time
 * while any NewsReciever exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;

public class NewsDataManager : MonoBehaviour
{
    /// <summary>
    /// -1 means no download has started yet, and Update does nothing until DoDownloadData sets this
    /// value.
    /// </summary>
    private static float lastUpdateTime = -1;
    
    private static bool dataDownloaded = false;
    private static NewsItem[] newsData = null;
    private static string tickerString = null;

    private static string DATA_URL
    {
        get
        {
            // The current tick count makes every request URL different from the previous one.
            return "file:///newstexta119.txt?nocache=" + (DateTime.Now.Ticks).ToString();
        }
    }

    private static NewsDataManager _instance;
    private static NewsDataManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("NewsListManager", new System.Type[] { typeof(NewsDataManager) });
                _instance = go.GetComponent<NewsDataManager>();
                GameObject.DontDestroyOnLoad(go);

                // If a download is already running, this call returns at once because of the
                // currentlyDownloading check.
                _instance._DownloadData();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // Duplicates are destroyed, so only the first registered manager survives and downloads.
        if (this == _instance)
        {
            return;
        }
        else if(_instance != null)
        {
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            GameObject.DontDestroyOnLoad(this.gameObject);

            _instance._DownloadData();
        }
    }

    public static void Initialize()
    {
        if (_instance == null)
        {
            // Reading the instance property creates the manager and starts its first download.
            _instance = instance;
        }
    }

    public static string GetNewsTickerString()
    {
        if (!dataDownloaded)
        {
            instance._DownloadData();
        }

        if (tickerString != null)
        {
            return tickerString;
        }

        return string.Empty;
    }

    public static NewsItem[] GetAllNewsItems()
    {
        if (!dataDownloaded)
        {
            instance._DownloadData();
        }
        if(newsData != null)
        {
            return newsData;
        }

        return null;
    }

    public static void DownloadNewsIfOld(float ifOlderThanSeconds)
    {
        instance._DownloadNewsIfOld(ifOlderThanSeconds);
    }

    public void _DownloadNewsIfOld(float ifOlderThanSeconds)
    {
        // Example: with the last update at 100 s and a threshold of 60, a new download starts once
        // realtimeSinceStartup passes 160.
        if(Time.realtimeSinceStartup - lastUpdateTime > ifOlderThanSeconds)
        {
            this._DownloadData();
        }
    }

    public void _DownloadData()
    {
        StartCoroutine(DoDownloadData());
    }

    private void Update()
    {
        if (lastUpdateTime == -1)
            return;

        if (Time.realtimeSinceStartup - lastUpdateTime > 300)
        {
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(NewsReciever));
            if (objs != null && objs.Length > 0)
            {
                // The timestamp is reset before the download starts, so this check does not fire
                // again on the next frames.
                lastUpdateTime = Time.realtimeSinceStartup;

                _DownloadData();
            }
        }
    }

    private bool currentlyDownloading = false;
    protected IEnumerator DoDownloadData()
    {
        // The flag is set before the first yield, so a second coroutine started in the same frame
        // exits at once.
        if (currentlyDownloading)
            yield break;

        currentlyDownloading = true;

        lastUpdateTime = Time.realtimeSinceStartup;
        using (WWW www = new WWW(DATA_URL))
        {
            yield return www;
            
            currentlyDownloading = false;
            
            // On a network error the cache is left unchanged and dataDownloaded keeps its value,
            // so a getter that finds it false starts another download.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Network Error: " + www.error);
            }
            else
            {
                try
                {
                    NewsItem[] data = JsonMapper.ToObject<NewsItem[]>(www.text);
                    
                    if(data != null)
                    {
                        // The first pass counts items with categoryIx 1, 2 or 3 to size the array
                        // exactly, and the second pass fills it. Example: indices 0, 2, 3, 5 give
                        // an array of two.
                        int count = 0;
                        foreach(var d in data)
                        {
                            if(d.categoryIx > 0 && d.categoryIx < 4)
                            {
                                count++;
                            }
                        }

                        newsData = new NewsItem[count];
                        dataDownloaded = true;
                        tickerString = string.Empty;

                        count = 0;
                        foreach (var d in data)
                        {
                            if (d.categoryIx > 0 && d.categoryIx < 4)
                            {
                                newsData[count] = d;
                                // Each kept title is followed by the separator, so titles A and B
                                // give "A | B | ".
                                tickerString += d.localizedTitle + " | ";
                                count++;
                            }
                        }

                        // Receivers are refreshed only after newsData and tickerString have both
                        // been replaced.
                        NewsReciever[] recievers = FindObjectsOfType(typeof(NewsReciever)) as NewsReciever[];
                        foreach (var r in recievers)
                        {
                            r.RefreshContents();
                        }
                    }
                }
                catch
                {
                    // Any exception while parsing or refreshing replaces the cache with a fixed
                    // ticker and an empty item array, and still marks the data as downloaded.
                    dataDownloaded = true;
                    tickerString = "Run for Money | Run for Money | Run for Money | Run for Money | Run for Money | Run for Money | Run for Money | ";
                    newsData = new NewsItem[0];
                    NewsReciever[] recievers = FindObjectsOfType(typeof(NewsReciever)) as NewsReciever[];
                    foreach (var r in recievers)
                    {
                        r.RefreshContents();
                    }
                }
            }
        }
    }
}
