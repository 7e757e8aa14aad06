// The handler of an entity's events: who raised it, and what happened.
public delegate void EntityEvent(GameEntity sender, EntityEventArgs data);
