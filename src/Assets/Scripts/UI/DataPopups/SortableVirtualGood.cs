using GameSparks.Api.Responses;

// A virtual good of the store lists with the place it is shown at.
public class SortableVirtualGood
{
	public ListVirtualGoodsResponse._VirtualGood virtualGood;
	public int sortIx;
}
