// Stand-in for DigitalRuby.LightningBolt (the Lightning Bolt asset): only its animation-mode enum, which the game's own bolt reads.
namespace DigitalRuby.LightningBolt
{
	public enum LightningBoltAnimationMode
	{
		None,
		/// <summary>
		/// The asset's own enum also has Random between None and Loop, so Loop and PingPong have
		/// lower numbers here than there.
		/// </summary>
		Loop,
		PingPong
	}
}
