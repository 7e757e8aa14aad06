// Stand-in for Photon Unity Networking (PUN classic): the [PunRPC] attribute that marks the methods an RPC may call.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
