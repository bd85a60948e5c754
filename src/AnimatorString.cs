/*
 * Caches an animator parameter name as its Animator hash.
 */
using UnityEngine;

#region Animator
public struct AnimatorString {
    public AnimatorString (string param) {
        hash = Animator.StringToHash (param);
    }
    public int hash;
}
#endregion
