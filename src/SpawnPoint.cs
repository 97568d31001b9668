/*
 * Draws a red 1×2×1 wire box at this object's position in the editor.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, new Vector3(1.0F, 2.0F, 1.0F));
    }
}
