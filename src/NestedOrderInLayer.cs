using UnityEngine;

/**
 * NAO USE ISTO. eh soh um exemplo de como o sorting order funciona
 * Requires that all sprites are in the same sorting layer. It is not a propagation but a calculation algorithm, so
 * 1 and 2 will lose to 3, because 3 is in a ZERO+1 prioriy group, while 1 and 2 are in the ZERO priority group
 * 
 * 1 inside (0, A) (2, B) (1, C)
 * 2 inside (0, A) (2, B) (1, D)
 * 3 inside (1, A) (0, B) (2, C)
 * 
 * Group 1, sorterd by A then B
 * 3 2 1
 * Group 0, sorter by C then D
 * 1 2
 * 
 * Sorted:
 * 1 2 3, because 1 and 2 go first becaus their parent has priority 0
 */
public class NestedOrderInLayer : MonoBehaviour {

}
