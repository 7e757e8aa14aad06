/*
 * Keeps a persistent singleton that downloads a JSON array of chat bubble items and keeps only
 * those whose start and end dates include the current time. It hands out either the whole set or
 * one random item. Readers get null until a download yields a current item. Once 1200 seconds have
 * passed since the last success, each read starts another download while still returning the
 * cached data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomChatBubbleItemListManager : MonoBehaviour {
    RandomChatBubbleItem[] chatData;
    float lastDataRecievedTime;

    private static string CHAT_DATA_URL
    {
        get
        {
            // The query value uses the current tick count, so each request has a distinct URL.
            return "file:///denwa.js?nocache=" + (System.DateTime.Now.Ticks).ToString();
        }
    }

    bool gettingData = false;

    public IEnumerator DownloadItems(System.Action<RandomChatBubbleItem[]> onComplete)
    {
        // While a download is in flight, further calls end at once without invoking onComplete.
        if (gettingData)
            yield break;

        gettingData = true;
        WWW www = new WWW(CHAT_DATA_URL);
        yield return www;
        gettingData = false;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Network Error: " + www.error);
            // A failed request reports null, which the completion handler ignores, so the cached
            // items stay.
            onComplete(null);
        }
        else
        {
            onComplete(LitJson.JsonMapper.ToObject<RandomChatBubbleItem[]>(www.text));
        }
    }

    private static RandomChatBubbleItemListManager _instance;
    public static RandomChatBubbleItemListManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("RandomChatBubbleItemListManager");
                _instance = go.AddComponent<RandomChatBubbleItemListManager>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        // The first instance survives scene loads and starts the initial download; any later
        // duplicate destroys its own GameObject.
        if (_instance == this || _instance == null)
        {
            _instance = this;
            GameObject.DontDestroyOnLoad(this);
            lastDataRecievedTime = -1;
            StartCoroutine(DownloadItems(OnDownloadItemsComplete));
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    public RandomChatBubbleItem[] GetAllItems()
    {
        // lastDataRecievedTime stays -1 until a download has produced at least one current item.
        if (lastDataRecievedTime == -1 || chatData == null || chatData.Length <= 0)
        {
            StartCoroutine(DownloadItems(OnDownloadItemsComplete));
            return null;
        }

        if(Time.realtimeSinceStartup - lastDataRecievedTime > 1200) // frekuensi 20 menit per download
        {
            StartCoroutine(DownloadItems(OnDownloadItemsComplete));
        }

        return chatData;
    }

    public RandomChatBubbleItem GetRandomItem()
    {
        if(lastDataRecievedTime == -1 || chatData == null || chatData.Length <= 0)
        {
            StartCoroutine(DownloadItems(OnDownloadItemsComplete));
            return null;
        }

        if (Time.realtimeSinceStartup - lastDataRecievedTime > 1200) // frekuensi 20 menit per download
        {
            StartCoroutine(DownloadItems(OnDownloadItemsComplete));
        }

        // Random.Range with integer arguments excludes the upper bound, so the index stays within
        // the array.
        return chatData[Random.Range(0, chatData.Length)];
    }

    void OnDownloadItemsComplete(RandomChatBubbleItem[] newChatData)
    {
        if (newChatData == null)
            return;
        
        int count = 0;
        for(int i = 0; i < newChatData.Length; i++)
        {
            RandomChatBubbleItem nd = newChatData[i];
            // The first pass counts items inside their date window and nulls out the rest in
            // place; five items with two current yields a two-element array in the second pass.
            if(System.DateTime.Now >= nd.startDateTime && System.DateTime.Now <= nd.endDateTime)
            {
                count++;
            }
            else
            {
                newChatData[i] = null;
            }
        }

        // When none are current, the old data and timestamp are kept, so a stale cache keeps
        // prompting a new download on each read.
        if (count == 0)
            return;
        
        chatData = new RandomChatBubbleItem[count];
        count = 0;
        for (int i = 0; i < newChatData.Length; i++)
        {
            RandomChatBubbleItem nd = newChatData[i];
            if(nd != null)
            {
                chatData[count] = nd;
                count++;
            }
        }

        lastDataRecievedTime = Time.realtimeSinceStartup;
    }

}
