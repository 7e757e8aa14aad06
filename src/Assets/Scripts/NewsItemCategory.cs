// NewsItem.categoryIx cast to this; the news feed keeps categories 1..3.
public enum NewsItemCategory
{
}
