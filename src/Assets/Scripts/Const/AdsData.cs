// Ad settings; Ad使用箇所 ("where the ad is used") is the ad type sent to the server with a watched ad.
public class AdsData
{
	public enum Ad使用箇所
	{
		FixedBonus
	}
}
