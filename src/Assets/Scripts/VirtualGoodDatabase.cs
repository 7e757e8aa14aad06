/*
 * Lazily created singleton holding GameSparks virtual goods keyed by ShortCode. Input is a JSON
 * array of JSON strings; each string is wrapped in GSRequestData and turned into a _VirtualGood.
 * The dictionary is then rebuilt. InitializeFromCache reads the "VirtualGoodDB" PlayerPrefs entry,
 * which nothing in this class writes.
 */
using UnityEngine;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using LitJson;

public class VirtualGoodDatabase {

	private static VirtualGoodDatabase _instance;
	
	public ListVirtualGoodsResponse._VirtualGood[] virtualGoods;
	
	public VirtualGoodDatabase()
	{
	}

	public static VirtualGoodDatabase instance 
	{
		get{
			if( _instance == null ){
				_instance = new VirtualGoodDatabase();
			}
			return _instance;
		}
	}
	
	// Section: Dictionaries
	public Dictionary<string, ListVirtualGoodsResponse._VirtualGood> virtualGoodDict { get; private set; }

	public bool IsInitialized()
	{
		return virtualGoodDict != null;
	}
	
	public bool InitializeFromCache()
	{
		string json = PlayerPrefs.GetString("VirtualGoodDB");
		if(string.IsNullOrEmpty(json))
		{
			return false;
		}
		InitializeFromGSJsons(json);
		return true;
	}
	
	public void InitializeFromGSJsons(string json)
	{
    	// The outer JSON must be an array of strings, each string holding one good's own JSON.
    	string[] jsonsArray = JsonMapper.ToObject<string[]>(json, true);
		
		virtualGoods = new ListVirtualGoodsResponse._VirtualGood[jsonsArray.Length];
		
		virtualGoods = jsonsArray.Select( virtualGoodJson => {
			GSRequestData requestData = new GSRequestData(virtualGoodJson);
			return new ListVirtualGoodsResponse._VirtualGood(requestData);
		}).ToArray();
		
		
		Initialize();
	}
	
	void Initialize()
	{
		if( virtualGoodDict != null )
		{
			virtualGoodDict.Clear();
		}
		// A new dictionary replaces the cleared one, so holders of the old reference keep an empty
		// dictionary.
		virtualGoodDict = new Dictionary<string, ListVirtualGoodsResponse._VirtualGood>();
		try{
		if(virtualGoods != null)
		foreach( GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood virtualGood in virtualGoods)
		{
			// Add throws on a duplicate ShortCode; the empty catch then stops filling, keeping
			// only goods added before it.
			virtualGoodDict.Add(virtualGood.ShortCode, virtualGood);
		}
		}catch{
			
		}
	}
	
	public ListVirtualGoodsResponse._VirtualGood GetVirtualGood(string shortCode)
	{
		// An unknown short code logs an error and yields null.
		if( virtualGoodDict.ContainsKey( shortCode ))
		{
			return virtualGoodDict[shortCode];
		}
		Debug.LogError("virtual good not found " + shortCode); 
		return null;
	}
			
}
