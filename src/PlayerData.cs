/*
 * Per-player record; networkPlayer and slot hold -1 when unassigned.
 */
using UnityEngine;

public class PlayerData
{
	public string name;
	public GameObject model;
	public int networkPlayer = -1;
	public int slot = -1;
	public bool isDead;
	public bool gameLoaded;
}
