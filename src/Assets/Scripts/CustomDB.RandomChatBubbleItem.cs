/// <summary>
/// Chat bubble text in JA and EN that is valid from startDate for txtLengthDays days. Both date
/// getters parse year-month-day and return 1900-01-01 on any failure. An unparsable entry therefore
/// gets equal start and end dates far in the past.
/// </summary>
[System.Serializable]
public class RandomChatBubbleItem{
	public int txtLengthDays;  // Length of validity period. -1 means infinite days. 0 is default.
	public string startDate; // Start date 2015-07-04
	public string txtJA;
	public string txtEN;
	
	
	public System.DateTime startDateTime{
		get{
			try{
				var dateparts = startDate.Split('-');
				return new System.DateTime( int.Parse(dateparts[0]), int.Parse(dateparts[1]), int.Parse(dateparts[2]));
			}catch{
				return new System.DateTime(1900,1,1);
			}
		}
	}
	
	
	public System.DateTime endDateTime{
		get{
			try{
				var dateparts = startDate.Split('-');
				var result = new System.DateTime( int.Parse(dateparts[0]), int.Parse(dateparts[1]), int.Parse(dateparts[2])); //Start
				
				if( txtLengthDays == -1 ){
					// Infinite validity is approximated as fifty years after the start.
					result = result.AddYears(50);
				}else{
					// For example, a start of 2015-07-04 with 3 days ends on 2015-07-07, and the
					// default 0 makes the end equal to the start.
					result = result.AddDays(txtLengthDays);
				}
				return result;
			}catch{
				return new System.DateTime(1900,1,1);
			}
		}
	}
	

	public string localizedTxt{
		get{
			if(Language.CurrentLanguage() == LanguageCode.JA) {
				// Can return null when the chosen language field is unset.
				return txtJA;
			}else{
				return txtEN;
			}
		}
	}
}
