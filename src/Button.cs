/*
 * Gives a world-space button its hover look. Awake caches the child named Highlight and starts the
 * button unhighlighted. Highlight and UnHighlight then switch that child on or off and set the
 * marble material on direct children to grey 0.5 or 0.25.
 */
using UnityEngine;

public class Button : MonoBehaviour 
{
	Transform _light;
	// Use this for initialization
	public virtual void Awake() 
	{
		_light = transform.Find("Highlight");
		UnHighlight();
	}
	
	public virtual void Highlight() 
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if(child.renderer != null)
			{
				// Reading renderer.material gives the renderer its own material copy, whose name
				// gains the " (Instance)" suffix, so both names are matched.
				if(child.renderer.material.name == "EmissiveMarble (Instance)" || child.renderer.material.name == "EmissiveMarble")
				{
					child.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1);
				}
			}
		}
		
		_light.gameObject.SetActive(true);
	}
	
	public virtual void UnHighlight() 
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if(child.renderer != null)
			{
				if(child.renderer.material.name == "EmissiveMarble (Instance)" || child.renderer.material.name == "EmissiveMarble")
				{
					child.renderer.material.color = new Color(0.25f, 0.25f, 0.25f, 1);
				}
			}
		}
		
		_light.gameObject.SetActive(false);
	}
}
