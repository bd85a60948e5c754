using System;

using UnityEngine;

/// <summary>Denotes a method as an Inspector Button.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class ButtonAttribute : Attribute { }
