using UnityEngine;

/// <summary>
/// Holds a name label. It has no behavior of its own.
/// </summary>
public class RoomIcon : MonoBehaviour 
{
	public TextMesh roomName;
	// Use this for initialization
	void Awake () 
	{
	}
	
	void OnDestroy () 
	{
		
	}

	void FixedUpdate () 
	{
	
	}
}
