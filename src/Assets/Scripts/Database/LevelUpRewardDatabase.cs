/*
 * Holds the serializable shape of a level-up reward, a level number paired with an array of
 * virtual goods, plus two ways to render it as text: a display string with localized good names
 * and a compact debug string built from short codes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class LevelUpRewardDatabase
{

}

[Serializable]
public class LevelUpRewardData {

	public int level;

	public VirtualGood[] goods;

    /// <summary>
    /// With the defaults, goods of quantities 3 and 1 become "3x NameA" and "1x NameB" on separate
    /// lines; with useLinebreaks false the result is "[3x NameA,1x NameB]". A null or empty goods
    /// array yields an empty string.
    /// </summary>
    public string ToFancyString(bool useLinebreaks = true, string amountFormat = "{0}x ", string delimiter = ",")
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
        if(this.goods != null && this.goods.Length > 0)
        {
            if(!useLinebreaks)
                sb.Append('[');

            for(int i=0; i < this.goods.Length; i++)
            {
                sb.Append(string.Format(amountFormat, goods[i].quantity));
                var vGood = VirtualGoodDatabase.instance.GetVirtualGood(goods[i].shortCode);
                sb.Append(vGood.Name);
                if(i != this.goods.Length - 1)
                {
                    if(useLinebreaks)
                        sb.Append(System.Environment.NewLine);
                    else
                        sb.Append(delimiter);
                }
            }
            if(!useLinebreaks)
                sb.Append(']');
        }
        return sb.ToString();
    }

	public override string ToString ()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
		sb.Append(level.ToString());
		if(this.goods != null && this.goods.Length > 0)
		{
			sb.Append(' ');
			sb.Append('(');
			for(int i=0; i < this.goods.Length; i++)
			{
				sb.Append(goods[i].quantity);
				sb.Append('x');
				sb.Append(' ');
				sb.Append(goods[i].shortCode);
				if(i != this.goods.Length - 1)
				{
					sb.Append('|');
				}
			}
			sb.Append(')');
		}
		return sb.ToString ();
	}
}
