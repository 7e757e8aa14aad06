/*
 * Holds one news entry with Japanese and English text and a date string in year-month-day form. It
 * also decides whether the entry counts as new. The localized getters choose the JA or EN field
 * from Language.CurrentLanguage() and turn null into an empty string, except the URL getter. IsNew
 * uses either a two-day window after the parsed date or a last-seen time stored per category in
 * PlayerPrefs.
 */
using UnityEngine;

[System.Serializable]
public class NewsItem{
	public string date;
	public int categoryIx;
	public string titleJA;
	public string titleEN;
	public string bodyJA;
	public string bodyEN;
	public string urlJA; // Hyperlink
	public string urlEN;
	public string buttonJA; // button title
	public string buttonEN;
	public int dateYear{
		get{
			try{
				// A null date, a missing part or a non-numeric part is caught and gives 0; for
				// example "2015-07-04" gives 2015.
				return int.Parse(date.Split('-')[0]);
			}catch{
				return 0;
			}
		}
	}
	
	public int dateMonth{
		get{
			try{
				return int.Parse(date.Split('-')[1]);
			}catch{
				return 0;
			}
		}
	}
	
	public int dateDay{
		get{
			try{
				return int.Parse(date.Split('-')[2]);
			}catch{
				return 0;
			}
		}
	}
	
	public bool IsNew( bool twoDayMethod = true )
	{
		if( twoDayMethod )
		{
			// The parsed date is midnight, so "2015-07-04" stays new until 2015-07-06 00:00.
			return (System.DateTime.Now < this.dateTime.AddDays(2));
		}else{
			long lastCheckTime = 0L;
			// The key ends with the category's integer value, so each category keeps its own
			// last-seen time; the stored text is read back as a long through DateTime.FromBinary.
			string lastCheckStr = PlayerPrefs.GetString("LastNewsSeenInTab" + ((int)category), string.Empty);
			long.TryParse(lastCheckStr, out lastCheckTime);
			// A missing or unparsable stored value leaves 0, so every item in that category counts
			// as new.
			if( lastCheckTime == 0L ) return true;

			return this.dateTime > System.DateTime.FromBinary(lastCheckTime);
		}
	}
	
	public System.DateTime dateTime
	{
		get{
			try{
				var dateparts = date.Split('-');
				return new System.DateTime( int.Parse(dateparts[0]), int.Parse(dateparts[1]), int.Parse(dateparts[2]));
			}catch{
				// An unparsable date falls back to today, so the two-day check treats such an item
				// as new.
				return System.DateTime.Today;
			}
		}
	}
	
	public NewsItemCategory category{
		get{
			return (NewsItemCategory) categoryIx;
		}
	}
	
	public string localizedTitle{
		get{
			if(Language.CurrentLanguage() == LanguageCode.JA) {
				return titleJA == null ? string.Empty : titleJA;
			}else{
				return titleEN == null ? string.Empty : titleEN;
			}
		}
	}
	
	public string localizedBody{
		get{
			if(Language.CurrentLanguage() == LanguageCode.JA) {
				return bodyJA == null ? string.Empty : bodyJA;
			}else{
				return bodyEN == null ? string.Empty : bodyEN;
			}
		}
	}
	

	public string localizedUrl{ //url
		get{
			if(Language.CurrentLanguage() == LanguageCode.JA) {
				// Unlike the other localized getters, this one passes null through unchanged.
				return urlJA;
			}else{
				return urlEN;
			}
		}
	}

	public string localizedButton{ // button
		get{
			if(Language.CurrentLanguage() == LanguageCode.JA) {
				return buttonJA == null ? string.Empty : buttonJA;
			}else{
				return buttonEN == null ? string.Empty : buttonEN;
			}
		}
	}
}
