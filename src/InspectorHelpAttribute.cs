/*
 * Field attribute that carries a help text and a message type, with Info as the type when none is
 * given.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true)]
public class InspectorHelpAttribute : PropertyAttribute
{
    public readonly string text;
    public readonly MessageType type;

    public InspectorHelpAttribute(string text, MessageType type = MessageType.Info)
    {
        this.text = text;
        this.type = type;
    }

    public enum MessageType { None, Info, Warning, Error }
}
