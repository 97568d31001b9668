using UnityEngine;

/// <summary>
/// Fades a renderer's material into a second texture: CrossFadeTo sets the texture, and its blend rises from 0
/// to 1 over duration seconds.
/// </summary>
public class CrossFade : MonoBehaviour
{
    public float duration = 3.0f;

    private bool _isStarted = false;
    private float _blend = 0.0f;

    private void Update()
    {
        if (_isStarted)
        {
            _blend = Mathf.Min(_blend + Time.deltaTime / duration, 1.0f);
            renderer.material.SetFloat("_Blend", _blend);
        }
    }

    public void CrossFadeTo(Texture2D texture, Vector2 offset, Vector2 scale)
    {
        renderer.material.SetTexture("_Texture2", texture);
        renderer.material.SetTextureOffset("_Texture2", offset);
        renderer.material.SetTextureScale("_Texture2", scale);
        renderer.material.SetFloat("_Blend", 0.0f);
        _blend = 0.0f;
        _isStarted = true;
    }
}
