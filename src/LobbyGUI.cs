/*
 * Runs the lobby screen, which is driven by where the player looks. When a room list arrives,
 * Update labels the refresh button, toggles the no-rooms text, resets scrolling to the top and
 * calls ShowRooms. ShowRooms fills up to four room buttons starting at _roomListOffset. Every
 * frame a line cast along the camera's view picks a button by collider name and highlights it. A
 * click (outside debug mode) or either Enter key then creates a room, refreshes the list, scrolls
 * or joins a room. In debug mode, OnGUI adds an IMGUI copy of the same actions.
 */
using UnityEngine;

public class LobbyGUI : MonoBehaviour 
{
	/// <summary>
	/// False while a fresh room list is awaited; Update sets it once it has applied the list to the
	/// buttons.
	/// </summary>
	bool _roomListUpdated = false;
	/// <summary>
	/// Index in roomList of the room shown on roomButton1; the four buttons show offset to
	/// offset+3.
	/// </summary>
	int	_roomListOffset = 0;
	public GameObject createRoomButton, refreshRoomsButton, upArrowButton, downArrowButton, helpButton;
	public GameObject roomButton1, roomButton2, roomButton3, roomButton4, noRoomsText;
	/// <summary>
	/// Button currently lit by gaze; null means none, and each case only highlights when it is
	/// null.
	/// </summary>
	Button _currentButtonScript = null;

	// Use this for initialization
	void Start () 
	{
		// Room buttons stay hidden until ShowRooms fills them from a received list.
		roomButton1.SetActive(false);
		roomButton2.SetActive(false);
		roomButton3.SetActive(false);
		roomButton4.SetActive(false);
		Hud.isCrossHairOn = true;
	}
	
	void OnDestroy ()
	{
	}
	
	void OnGUI () 
	{
		// Debug-only IMGUI copy of the lobby: create, refresh, and one button per room spaced 40
		// pixels apart, which connects only when the room is below maxPlayers.
		if(UnityMasterServer.Instance.debug)
		{
			if (GUI.Button(new Rect(10,10,100,30), "Create Room")) 
			{
				UnityMasterServer.Instance.CreateAndJoinRoom();
			}
			if (GUI.Button(new Rect(120,10,160,30), "Refresh Room List")) 
			{
				// Clearing the flag lets Update apply the list when it arrives; the label reads
				// Searching... until Update sets it back to Refresh.
				_roomListUpdated = false;
				UnityMasterServer.Instance.UpdateRoomList();
				TextButton refreshButtonText = (TextButton)refreshRoomsButton.GetComponent(typeof(TextButton));
				refreshButtonText.SetText("Searching...");
			}

			if(UnityMasterServer.Instance.roomList != null)
			{
				float currentHeight = 50f;
				foreach (HostData element in UnityMasterServer.Instance.roomList)
				{
					if (GUI.Button(new Rect(10,currentHeight,200,30), element.gameName + " ("+element.connectedPlayers+"/"+UnityMasterServer.Instance.maxPlayers+")")) 
					{
						if(element.connectedPlayers < UnityMasterServer.Instance.maxPlayers)
						{
							UnityMasterServer.Instance.ConnectToRoom(element);
						}
					}
					currentHeight += 40f;
				}
			}
		}
	}

	void Update()
	{
		//Check if we need to update our room list visibility
		if(UnityMasterServer.Instance && !UnityMasterServer.Instance.joinedroom && !_roomListUpdated && UnityMasterServer.Instance.roomList != null)
		{
			_roomListUpdated = true;
			TextButton refreshButtonText = (TextButton)refreshRoomsButton.GetComponent(typeof(TextButton));
			refreshButtonText.SetText("Refresh");

			if(UnityMasterServer.Instance.roomList.Length > 0)
			{
				noRoomsText.SetActive(false);
			}
			else
			{
				noRoomsText.SetActive(true);
			}
			// Each newly applied list starts at the top.
			_roomListOffset = 0;
			ShowRooms();
		}


		//-----------------------------
		// Button Highlighting Logic
		//-----------------------------

		Vector3 vLineStart = Camera.main.transform.position;
		// The end point is the camera's forward direction scaled to 10 units and added to the
		// camera position, so only colliders within 10 units along the view are hit.
		Vector3 vLineEnd = Vector3.forward; 
		vLineEnd = Camera.main.transform.rotation * vLineEnd;
		vLineEnd *= 10;
		vLineEnd += vLineStart;

		RaycastHit hit = new RaycastHit();
		if (Physics.Linecast(vLineStart, vLineEnd, out hit))
		{   
			// Trigger hits do nothing: they neither highlight nor clear the current button.
			if(!hit.collider.isTrigger)
			{
				Debug.Log(hit.collider.name);
				// The collider GameObject's name picks the button. The highlight is set once while
				// _currentButtonScript is null. Activation needs a left click (only outside debug
				// mode) or either Enter key.
				switch(hit.collider.gameObject.name)
				{
				case "CreateRoomButton":
					if(_currentButtonScript == null)
					{
						_currentButtonScript = (Button)createRoomButton.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					
					if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
					{
						UnityMasterServer.Instance.CreateAndJoinRoom();
					}
					break;
				case "RefreshRoomButton":
					if(_currentButtonScript == null)
					{
						_currentButtonScript = (Button)refreshRoomsButton.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					
					if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) ||  Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
					{
						_roomListUpdated = false;
						UnityMasterServer.Instance.UpdateRoomList();
						TextButton refreshButtonText = (TextButton)refreshRoomsButton.GetComponent(typeof(TextButton));
						refreshButtonText.SetText("Searching...");
					}
					break;
				case "BottomArrowButton":
					if(_currentButtonScript == null)
					{
						_currentButtonScript = (Button)downArrowButton.GetComponent(typeof(Button));

						// The down arrow only lights and scrolls while a room lies beyond the four
						// shown. With 6 rooms the offset can go from 0 to 2, and the last page
						// shows rooms 2 to 5.
						if(UnityMasterServer.Instance.roomList != null && _roomListOffset + 4 < UnityMasterServer.Instance.roomList.Length)
						{
							_currentButtonScript.Highlight();
						}
					}
					
					if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) ||  Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
					{
						if(UnityMasterServer.Instance.roomList != null && _roomListOffset + 4 < UnityMasterServer.Instance.roomList.Length)
						{
							_roomListOffset++;
							ShowRooms();	
						}	
					}
					break;
				case "TopArrowButton":
					if(_currentButtonScript == null)
					{
						_currentButtonScript = (Button)upArrowButton.GetComponent(typeof(Button));

						// The up arrow only lights and scrolls while the offset is above zero.
						if(_roomListOffset > 0)
						{
							_currentButtonScript.Highlight();
						}
					}
					
					if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) ||  Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
					{
						if(_roomListOffset > 0)
						{
							_roomListOffset--;
							ShowRooms();
						}		
					}
					break;
				case "HelpButton":
					if(_currentButtonScript == null)
					{
						_currentButtonScript = (Button)helpButton.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					break;
				case "RoomButton1":
					// Full rooms are neither highlighted nor joinable; RoomButton1 maps to
					// roomList[_roomListOffset], and buttons 2 to 4 add 1 to 3.
					if(UnityMasterServer.Instance.roomList != null && UnityMasterServer.Instance.roomList[_roomListOffset].connectedPlayers < UnityMasterServer.Instance.maxPlayers)
					{
						if(_currentButtonScript == null)
						{
							_currentButtonScript = (Button)roomButton1.GetComponent(typeof(Button));
							_currentButtonScript.Highlight();
						}
						
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) ||  Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{		
							UnityMasterServer.Instance.ConnectToRoom(UnityMasterServer.Instance.roomList[_roomListOffset]);
						}
					}
					break;
				case "RoomButton2":
					if(UnityMasterServer.Instance.roomList != null && UnityMasterServer.Instance.roomList[_roomListOffset+1].connectedPlayers < UnityMasterServer.Instance.maxPlayers)
					{
						if(_currentButtonScript == null)
						{
							_currentButtonScript = (Button)roomButton2.GetComponent(typeof(Button));
							_currentButtonScript.Highlight();
						}
						
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{		
							UnityMasterServer.Instance.ConnectToRoom(UnityMasterServer.Instance.roomList[_roomListOffset+1]);
						}
					}
					break;
				case "RoomButton3":
					if(UnityMasterServer.Instance.roomList != null && UnityMasterServer.Instance.roomList[_roomListOffset+2].connectedPlayers < UnityMasterServer.Instance.maxPlayers)
					{
						if(_currentButtonScript == null)
						{
							_currentButtonScript = (Button)roomButton3.GetComponent(typeof(Button));
							_currentButtonScript.Highlight();
						}
						
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) ||  Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{		
							UnityMasterServer.Instance.ConnectToRoom(UnityMasterServer.Instance.roomList[_roomListOffset+2]);
						}
					}
					break;
				case "RoomButton4":
					if(UnityMasterServer.Instance.roomList != null && UnityMasterServer.Instance.roomList[_roomListOffset+3].connectedPlayers < UnityMasterServer.Instance.maxPlayers)
					{
						if(_currentButtonScript == null)
						{
							_currentButtonScript = (Button)roomButton4.GetComponent(typeof(Button));
							_currentButtonScript.Highlight();
						}
						
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) ||  Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{		
							UnityMasterServer.Instance.ConnectToRoom(UnityMasterServer.Instance.roomList[_roomListOffset+3]);
						}
					}
					break;
				}
			}
		}
		else if(_currentButtonScript != null)
		{
			_currentButtonScript.UnHighlight();
			_currentButtonScript = null;
		}
	}

	void ShowRooms()
	{
		// Hides all four room buttons, then shows one per listed room, up to four. Button i+1 is
		// labelled with the room at _roomListOffset+i as "name (players/max)"; indexes past the
		// fourth match no branch.
		int roomCount = UnityMasterServer.Instance.roomList.Length;

		roomButton1.SetActive(false);
		roomButton2.SetActive(false);
		roomButton3.SetActive(false);
		roomButton4.SetActive(false);
		
		for(int i = 0; i < roomCount; i++)
		{
			TextButton roomButtonText;
			if(i == 0)
			{
				roomButton1.SetActive(true);
				roomButtonText = (TextButton)roomButton1.GetComponent(typeof(TextButton));
				roomButtonText.SetText(UnityMasterServer.Instance.roomList[_roomListOffset].gameName + " ("+UnityMasterServer.Instance.roomList[_roomListOffset].connectedPlayers+"/"+UnityMasterServer.Instance.maxPlayers+")");
			}
			else if(i == 1)
			{
				roomButton2.SetActive(true);
				roomButtonText = (TextButton)roomButton2.GetComponent(typeof(TextButton));
				roomButtonText.SetText(UnityMasterServer.Instance.roomList[_roomListOffset+1].gameName + " ("+UnityMasterServer.Instance.roomList[_roomListOffset+1].connectedPlayers+"/"+UnityMasterServer.Instance.maxPlayers+")");
			}
			else if(i == 2)
			{
				roomButton3.SetActive(true);
				roomButtonText = (TextButton)roomButton3.GetComponent(typeof(TextButton));
				roomButtonText.SetText(UnityMasterServer.Instance.roomList[_roomListOffset+2].gameName + " ("+UnityMasterServer.Instance.roomList[_roomListOffset+2].connectedPlayers+"/"+UnityMasterServer.Instance.maxPlayers+")");
			}
			else if(i == 3)
			{
				roomButton4.SetActive(true);
				roomButtonText = (TextButton)roomButton4.GetComponent(typeof(TextButton));
				roomButtonText.SetText(UnityMasterServer.Instance.roomList[_roomListOffset+3].gameName + " ("+UnityMasterServer.Instance.roomList[_roomListOffset+3].connectedPlayers+"/"+UnityMasterServer.Instance.maxPlayers+")");
			}
		}
	}
}
