/*
 * Adds no behavior to EntityStructure; buildings simply get their own component type.
 */
using UnityEngine;

public class EntityStructureBuilding : EntityStructure {
  
}
