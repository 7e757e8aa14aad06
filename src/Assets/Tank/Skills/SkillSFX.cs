// The skills' sounds.
public enum SkillSFX
{
	/// <summary>
	/// Keep this order: SkillSound indexes its clips by value, and a value past the array's end
	/// gets no clip.
	/// </summary>
	Adrenaline,
	Boost,
	Camouflage,
	DiveBomb,
	FlameThrower,
	Hover,
	Jump,
	Molt,
	Radar,
	Ram,
	RapidFire,
	Shell,
	Shield,
	Slash,
	Sting,
	Stun
}
