// Part of the Unity engine stand-in: Hash128, here the version of a cached asset bundle.
namespace UnityEngine
{
	public struct Hash128
	{
		readonly uint u32_0, u32_1, u32_2, u32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			this.u32_0 = u32_0; this.u32_1 = u32_1; this.u32_2 = u32_2; this.u32_3 = u32_3;
		}
	}
}
