/*
 * Draws a wireframe box with Gizmos under any rotation: it builds eight corners from the rotated
 * half-size and rotated edge vectors, then joins them with twelve lines.
 */
using UnityEngine;

public static class GizmosUtils {

    /**
     * Baseado em: https://answers.unity.com/questions/912530/unity-5-seriously-no-take-backbacksies-rotated-gmc.html
     * Mais elegante pro plugin: https://wiki.unity3d.com/index.php/3d_Math_functions#Rotate_Point_Around_Pivot
     */
    public static void DrawRotatedWireCube(Vector3 center, Vector3 size, Quaternion rotation)
    {
        // Size in eeach direction
        Vector3 halfSize = size * .5f;

        // Calculate centers to use for start and end points
        Vector3 startCenter = center;
        Vector3 endCenter = center;

        // Calculate start and end positions
        Vector3 startPosition = startCenter - rotation * halfSize;
        // startPosition and endPosition are opposite corners of the box; e.g. center zero, size
        // (2,2,2) and identity rotation give (-1,-1,-1) and (1,1,1).
        Vector3 endPosition = endCenter + rotation * halfSize;

        // Calculate offsets to draw the edges in between
        Vector3 xWidth = rotation * new Vector3(size.x, 0, 0);
        Vector3 yHeight = rotation * new Vector3(0, size.y, 0);
        Vector3 zDepth = rotation * new Vector3(0, 0, size.z);

        // These four corners form the face through startPosition that xWidth and yHeight span.
        Vector3 sFL = startPosition;
        Vector3 eFrontLeft = startPosition + xWidth;
        Vector3 eTopFrontLeft = startPosition + xWidth + yHeight;
        Vector3 sTopFrontLeft = startPosition + yHeight;

        // Each of these equals a start-face corner plus zDepth, e.g. eTopBackRight is
        // startPosition + zDepth and sBackRight is startPosition + xWidth + yHeight + zDepth; the
        // Front lines join the matching pairs into the depth edges.
        Vector3 eTopBackRight = endPosition - xWidth - yHeight;
        Vector3 sTopBackRight = endPosition - yHeight;
        Vector3 sBackRight = endPosition;
        Vector3 eBackRight = endPosition - xWidth;

        // Back
        Gizmos.DrawLine(eTopBackRight, sTopBackRight);
        Gizmos.DrawLine(sTopBackRight, sBackRight);
        Gizmos.DrawLine(sBackRight, eBackRight);
        Gizmos.DrawLine(eBackRight, eTopBackRight);

        // Front
        Gizmos.DrawLine(sFL, eTopBackRight);
        Gizmos.DrawLine(eFrontLeft, sTopBackRight);
        Gizmos.DrawLine(eTopFrontLeft, sBackRight);
        Gizmos.DrawLine(sTopFrontLeft, eBackRight);

        // Edges
        Gizmos.DrawLine(sFL, eFrontLeft);
        Gizmos.DrawLine(eFrontLeft, eTopFrontLeft);
        Gizmos.DrawLine(eTopFrontLeft, sTopFrontLeft);
        Gizmos.DrawLine(sTopFrontLeft, sFL);
    }
}
