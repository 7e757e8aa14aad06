// A leaderboard row that the network interface's leaderboard callback hands on.
public class RankingDetail
{
}
