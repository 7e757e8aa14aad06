// Part of the Unity engine stand-in: Vector2Int, a pair of whole numbers.
namespace UnityEngine
{
	/// <summary>
	/// Unity's x and y are properties; here they are fields.
	/// </summary>
	public struct Vector2Int
	{
		public int x;
		public int y;

		public Vector2Int(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
