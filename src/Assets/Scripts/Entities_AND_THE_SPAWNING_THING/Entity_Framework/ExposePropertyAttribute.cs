using System;

// Marks a field for the inspector to show; nothing reads it at run time.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute
{
}
