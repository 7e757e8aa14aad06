/*
 * Empty subclass of ActorCPU that declares nothing and inherits all behavior.
 */
using UnityEngine;

public class ActorCPULocalInsects : ActorCPU
{
}
