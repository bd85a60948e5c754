/*
 * Serializable holder for an Animator reference, shown as an inspector field.
 */
using System;
using UnityEngine;

[Serializable]
public class AIFeedbackHelper {
    public Animator animator;
}
