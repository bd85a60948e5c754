/*
 * Mirrors float, int and bool parameters from one Animator onto another every frame. Start builds
 * the list of copyFrom parameters that also exist in copyTo with the same name hash and type.
 * Update then reads each of those from the source and writes it to the target by hash. Triggers
 * can be matched but are skipped. Without a source, the component removes itself.
 */
using System.Collections.Generic;

using UnityEngine;

public class AnimatorParameterCopy : MonoBehaviour {

    [Header ("Caution: Won't work with triggers!")]
    public Animator copyFrom;
    public Animator copyTo;
    private List<AnimatorControllerParameter> listOfCopies;

    /// <summary>
    /// Reset runs when the component is added in the editor and defaults the target to the nearest
    /// Animator on this object or a parent.
    /// </summary>
    private void Reset () {
        copyTo = GetComponentInParent<Animator> ();
    }

    private void Start () {
        if (copyFrom == null) {
            // Destroy only takes effect at the end of the frame, so disabling first keeps Update
            // from running with no list built.
            enabled = false;
            Destroy (this);
            return;
        }

        // The list is sized to the smaller parameter count; for example, 5 source and 3 target
        // parameters give a capacity of 3.
        listOfCopies = new List<AnimatorControllerParameter> (Mathf.Min (copyTo.parameters.Length, copyFrom.parameters.Length));

        foreach (AnimatorControllerParameter acp in copyFrom.parameters) {
            if (HasParameter(acp)) listOfCopies.Add(acp);
        }
    }

    private void Update () {
        foreach (AnimatorControllerParameter acp in listOfCopies) {
            switch (acp.type) {
                case AnimatorControllerParameterType.Float:
                    copyTo.SetFloat(acp.nameHash, copyFrom.GetFloat(acp.nameHash));
                break;
                case AnimatorControllerParameterType.Int:
                    copyTo.SetInteger(acp.nameHash, copyFrom.GetInteger(acp.nameHash));
                break;
                case AnimatorControllerParameterType.Bool:
                    copyTo.SetBool(acp.nameHash, copyFrom.GetBool(acp.nameHash));
                break;
                case AnimatorControllerParameterType.Trigger:
                break;
            }
        }
    }
    /// <summary>
    /// Scans copyTo.parameters linearly, and a parameter counts as shared only when both its name
    /// hash and its type are equal.
    /// </summary>
    private bool HasParameter(AnimatorControllerParameter par) {
        foreach (AnimatorControllerParameter acp in copyTo.parameters) {
            if (par.nameHash == acp.nameHash && par.type == acp.type) return true;
        }
        return false;
    }
}
