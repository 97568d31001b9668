/*
 * Tints this renderer's material from its colour at StartTransition to white over about three
 * seconds, after StartTransition swaps in stoneTexture.
 */
using UnityEngine;

public class StoneEffect : MonoBehaviour
{
    public Texture2D stoneTexture;

    private bool _isStarted = false;
    private float _rate = 1 / 3f;
    private float _time = 0.0f;
    private Color _startColor;
    private Color _endColor = Color.white;

    // Update is called once per frame
    private void Update()
    {
        if (_isStarted)
        {
            renderer.material.color = Color.Lerp(_startColor, _endColor, _time);

            if (_time < 1)
            {
                // A _rate of 1/3 takes 3 seconds to reach 1; _time may overshoot slightly, which
                // Lerp clamps.
                _time += Time.deltaTime * _rate;
            }
        }
    }

    public void StartTransition()
    {
        _startColor = this.renderer.material.color;
        this.renderer.material.mainTexture = stoneTexture;
        _isStarted = true;
        _time = 0;
    }
}
