// Anything that deals damage through a weapon: an agent.
public interface IDamager
{
	GameEntity GetEntity();
	void SendDamage(ITargettable target, string skillID, float amount);
	float GetModifiedSendDamage(float amount);
}
