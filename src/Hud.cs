/*
 * Draws the head-mounted HUD: one crosshair per eye and a single shared text message. Any script
 * can post text through the static currentMessage setter. Update counts down the display time,
 * then the fade time, then clears the message, and OnGUI turns the remaining fade time into alpha.
 * Update also shows or locks the cursor according to the master server's debug flag.
 */
using UnityEngine;

public class Hud : MonoBehaviour
{
	public static bool isCrossHairOn = false;
	public Texture2D stoneTexture;
	static string _currentMessage = string.Empty;
	static float _messageDisplayTime = 0f;
	static float _messageFadeTime = 0f;
	/// <summary>
	/// Write-only: each assignment replaces the message and restarts 5 seconds of full display plus
	/// 3 seconds of fade.
	/// </summary>
	public static string currentMessage
	{
		set
		{
			_currentMessage = value;
			_messageDisplayTime = 5f;
			_messageFadeTime = 3f;
		}
	}

	bool _isStarted = false;
	float _time = 0.0f;
	float _rate = 1.0f / 3.0f;
	public Texture ImageCrosshair;

	// Use this for initialization
	void Start ()
	{
		OVRDevice.GetPhysicalLensOffsets(ref LensOffsetLeft, ref LensOffsetRight);
	}

	float LensOffsetLeft;
	float LensOffsetRight;
	int StartX = 272;
	int StartY = 450;
	int WidthX = 300;
	int WidthY = 24;
	int StereoSpreadX = -40;
	private OVRGUI GuiHelper = new OVRGUI();
	// Update is called once per frame
	void Update ()
	{
		if(UnityMasterServer.Instance.debug)
		{
			if(!Screen.showCursor)
			{
				Screen.lockCursor = false;
				Screen.showCursor = true;
			}
		}
		else
		{
			if(Screen.showCursor)
			{
				Screen.lockCursor = true;
				Screen.showCursor = false;
			}
		}

		//Manage display of messages
		if(_currentMessage != string.Empty)
		{
			//Display text for 5 seconds
			if(_messageDisplayTime > 0)
			{
				_messageDisplayTime -= Time.deltaTime;
			}
			//Then fade out for 3 seconds
			else if(_messageFadeTime > 0)
			{
				_messageFadeTime -= Time.deltaTime;
			}
			else
			{
				_currentMessage = string.Empty;
			}
		}
	}
	
	public void StartStoneTransition()
	{
		_isStarted = true;
		_time = 0.0f;
	}

	void OnGUI()
	{
		// Horizontal nudge taken from the left lens offset; the left crosshair subtracts it and
		// the right one adds it. For example, width 1280 and offset 0.1 give -42, which moves each
		// crosshair 42 pixels toward the screen centre.
		float x = -10.0f - 0.5f * (LensOffsetLeft * Screen.width / 2.0f );
		
		// Centre of the left eye's half of the screen; the right copy sits half a screen width
		// further right.
		float x1 = Screen.width * 0.25f;
		float y1 = Screen.height * 0.5f;
		if(isCrossHairOn)
		{
			GUI.DrawTexture (new Rect(x1 - ImageCrosshair.width * 0.5f - x, y1 - ImageCrosshair.height * 0.5f, ImageCrosshair.width, ImageCrosshair.height), ImageCrosshair);
			
			float x2 = x1 + Screen.width * 0.5f;
			float y2 = y1;
			GUI.DrawTexture (new Rect(x2 - ImageCrosshair.width * 0.5f + x, y2 - ImageCrosshair.height * 0.5f, ImageCrosshair.width, ImageCrosshair.height), ImageCrosshair);
		}

		// Centered text
		if (Event.current.type != EventType.Repaint)
		{
			return;
		}
		GuiHelper.SetStereoSpreadX(StereoSpreadX);

		if(_currentMessage != string.Empty)
		{
			Color color = Color.white;
			if(_messageDisplayTime <= 0f)
			{
				// Alpha falls with the fade timer: with 1.5 of 3 seconds left the lerp factor is
				// 0.5, giving half-transparent white.
				color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), 1f - (_messageFadeTime / 3f));
			}
			GuiHelper.StereoBox (StartX, StartY, WidthX, WidthY, ref _currentMessage, color);
		}
	}
}
