/*
 * Runs the room screen, with five slots (0 Medusa, 1 to 4 soldiers) and a lobby button. Each
 * frame, Update shows the slots or the waiting object depending on IsInGame. It then casts a gaze
 * line to highlight and activate buttons, rewrites the slot labels from the master server, and
 * picks the status text. Slot clicks go through OnSlotClicked, which sends a buffered RPC and
 * locks interaction. Update lifts the lock once the master server reports rpcFinished.
 */
using UnityEngine;

public class RoomGUI : MonoBehaviour 
{
	public GameObject medusaSlot, soldier1Slot, soldier2Slot, soldier3Slot, soldier4Slot, lobbyButton, waitingForGame;
	public TextMesh nextRoundText, roomNameText;
	Button _currentButtonScript = null;
	/// <summary>
	/// False from a slot or lobby request until Update sees rpcFinished; while false, clicks are
	/// ignored and nothing new is highlighted.
	/// </summary>
	bool _interactionEnabled = true;

	// Use this for initialization
	void Start ()
	{
		roomNameText.text = "Room: " + UnityMasterServer.Instance.roomId;
		Hud.isCrossHairOn = true;
	}
	
	void OnDestroy () 
	{
		
	}
	
	void OnGUI () 
	{
		// Debug-only IMGUI copy of the room screen; its slot buttons call the same OnSlotClicked
		// and respect the same interaction lock.
		if(UnityMasterServer.Instance.debug)
		{
			GUI.Label(new Rect(10,10,300,30),"In room: " + UnityMasterServer.Instance.roomId);
			if (GUI.Button(new Rect(220,40,160,30), "Back to Lobby"))
			{
				if(_interactionEnabled)
				{
					_interactionEnabled = false;
					UnityMasterServer.Instance.BackToLobby();
				}
			}

			if(!UnityMasterServer.Instance.IsInGame)
			{
				string medusaText = GetSlotPlayerText(0);
				GUI.Label(new Rect(10,40,90,30),"Medusa:");
				if (GUI.Button(new Rect(100,40,100,30), medusaText)) 
				{
					if(_interactionEnabled)
					{
						OnSlotClicked(0);
					}
				}
				
				string soldierText = GetSlotPlayerText(1);
				GUI.Label(new Rect(10,80,90,30),"Soldier 1:");
				if (GUI.Button(new Rect(100,80,100,30), soldierText)) 
				{
					if(_interactionEnabled)
					{
						OnSlotClicked(1);
					}
				}
				
				string soldier2Text = GetSlotPlayerText(2);
				GUI.Label(new Rect(10,120,90,30),"Soldier 2:");
				if (GUI.Button(new Rect(100,120,100,30), soldier2Text)) 
				{
					if(_interactionEnabled)
					{
						OnSlotClicked(2);
					}
				}
				
				string soldier3Text = GetSlotPlayerText(3);
				GUI.Label(new Rect(10,160,90,30),"Soldier 3:");
				if (GUI.Button(new Rect(100,160,100,30), soldier3Text)) 
				{
					if(_interactionEnabled)
					{
						OnSlotClicked(3);
					}
				}
				
				string soldier4Text = GetSlotPlayerText(4);
				GUI.Label(new Rect(10,200,90,30),"Soldier 4:");
				if (GUI.Button(new Rect(100,200,100,30), soldier4Text)) 
				{
					if(_interactionEnabled)
					{
						OnSlotClicked(4);
					}
				}

				if(UnityMasterServer.Instance.readyForMatch)
				{
					GUI.Label(new Rect(10,240,200,30),"Time to match: " + UnityMasterServer.Instance.timeUntilMatch);
				}
			}
			else
			{
				GUI.Label(new Rect(10,240,200,30),"Waiting for next round...");
			}
		}
	}

	void Update()
	{
		// Slot objects are hidden while a game is running, and the waiting object is shown
		// instead.
		medusaSlot.SetActive(!UnityMasterServer.Instance.IsInGame);
		soldier1Slot.SetActive(!UnityMasterServer.Instance.IsInGame);
		soldier2Slot.SetActive(!UnityMasterServer.Instance.IsInGame);
		soldier3Slot.SetActive(!UnityMasterServer.Instance.IsInGame);
		soldier4Slot.SetActive(!UnityMasterServer.Instance.IsInGame);
		waitingForGame.SetActive(UnityMasterServer.Instance.IsInGame);

		//-----------------------------
		// Button Highlighting Logic
		//-----------------------------
		
		Vector3 vLineStart = Camera.main.transform.position;
		Vector3 vLineEnd = Vector3.forward; 
		vLineEnd = Camera.main.transform.rotation * vLineEnd;
		vLineEnd *= 10;
		vLineEnd += vLineStart;
		
		RaycastHit hit = new RaycastHit();
		// Same 10-unit gaze line cast as the lobby; the highlight is cleared only when it hits
		// nothing.
		if (Physics.Linecast(vLineStart, vLineEnd, out hit))
		{   
			if(!hit.collider.isTrigger)
			{
				// Slot colliders map to slot indexes 0 (MedusaSlot) through 4 (Soldier4Slot); both
				// highlighting and activation wait for _interactionEnabled.
				switch(hit.collider.gameObject.name)
				{
				case "MedusaSlot":
					if(_currentButtonScript == null && _interactionEnabled)
					{
						_currentButtonScript = (Button)medusaSlot.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					
					if(_interactionEnabled)
					{
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{
							OnSlotClicked(0);
						}
					}
					break;
				case "Soldier1Slot":
					if(_currentButtonScript == null && _interactionEnabled)
					{
						_currentButtonScript = (Button)soldier1Slot.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					
					if(_interactionEnabled)
					{
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{		
							OnSlotClicked(1);
						}
					}
					break;
				case "Soldier2Slot":
					if(_currentButtonScript == null && _interactionEnabled)
					{
						_currentButtonScript = (Button)soldier2Slot.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					
					if(_interactionEnabled)
					{
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{		
							OnSlotClicked(2);
						}
					}
					break;
				case "Soldier3Slot":
					if(_currentButtonScript == null && _interactionEnabled)
					{
						_currentButtonScript = (Button)soldier3Slot.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					
					if(_interactionEnabled)
					{
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{		
							OnSlotClicked(3);
						}
					}
					break;
				case "Soldier4Slot":
					if(_currentButtonScript == null && _interactionEnabled)
					{
						_currentButtonScript = (Button)soldier4Slot.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					
					if(_interactionEnabled)
					{
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{		
							OnSlotClicked(4);
						}
					}
					break;
				case "LobbyButton":
					if(_currentButtonScript == null && _interactionEnabled)
					{
						_currentButtonScript = (Button)lobbyButton.GetComponent(typeof(Button));
						_currentButtonScript.Highlight();
					}
					
					if(_interactionEnabled)
					{
						if((!UnityMasterServer.Instance.debug && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
						{
							// Locked so that further presses are ignored; Update unlocks it once
							// rpcFinished is true.
							_interactionEnabled = false;
							UnityMasterServer.Instance.BackToLobby();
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

		// Labels are rewritten every frame, so they follow the master server's current slot data.
		TextButton slotButtonText = (TextButton)medusaSlot.GetComponent(typeof(TextButton));
		slotButtonText.SetText(GetSlotPlayerText(0));
		slotButtonText = (TextButton)soldier1Slot.GetComponent(typeof(TextButton));
		slotButtonText.SetText(GetSlotPlayerText(1));
		slotButtonText = (TextButton)soldier2Slot.GetComponent(typeof(TextButton));
		slotButtonText.SetText(GetSlotPlayerText(2));
		slotButtonText = (TextButton)soldier3Slot.GetComponent(typeof(TextButton));
		slotButtonText.SetText(GetSlotPlayerText(3));
		slotButtonText = (TextButton)soldier4Slot.GetComponent(typeof(TextButton));
		slotButtonText.SetText(GetSlotPlayerText(4));

		// Counts players holding a slot (slot > -1).
		int slotCount = 0;
		foreach(PlayerData player in UnityMasterServer.Instance.players)
		{
			if(player.slot > -1)
			{
				slotCount++;
			}
		}
		// Status text, in order of priority. First the countdown, floored so 4.7 shows 4. Then
		// "Waiting for Medusa..." when slot 0 is free and every player holds a slot, for example
		// three players all in soldier slots. Otherwise "Waiting for players...".
		if(UnityMasterServer.Instance.readyForMatch)
		{
			nextRoundText.text = "Starts in: "+Mathf.FloorToInt(UnityMasterServer.Instance.timeUntilMatch)+" seconds...";
		}
		else if(!UnityMasterServer.Instance.IsSlotTaken(0) && slotCount == UnityMasterServer.Instance.players.Count)
		{
			nextRoundText.text = "Waiting for Medusa...";
		}
		else
		{
			nextRoundText.text = "Waiting for players...";
		}

		// Ends the lock set by OnSlotClicked or the lobby button.
		if(!_interactionEnabled && UnityMasterServer.Instance.rpcFinished)
		{
			_interactionEnabled = true;
		}
	}

	/// <summary>
	/// Player name for a taken slot, otherwise "Open".
	/// </summary>
	string GetSlotPlayerText(int slot)
	{
		if(UnityMasterServer.Instance.IsSlotTaken(slot))
		{
			return UnityMasterServer.Instance.GetPlayerInSlot(slot).name;
		}
		return "Open";
	}

	/// <summary>
	/// For an empty slot, sends TakeSlot with the slot and the local NetworkPlayer to everyone,
	/// buffered so later joiners also receive it. For a taken slot, if the local player holds any
	/// slot, sends LeaveSlot, which carries no slot index, so clicking someone else's slot also
	/// leaves your own. Both paths reset rpcFinished and lock interaction until it becomes true
	/// again.
	/// </summary>
	void OnSlotClicked(int slot)
	{
		//Dont let more than one slot button be pressed at a time
		if(!UnityMasterServer.Instance.IsSlotTaken(slot))
		{
			_interactionEnabled = false;
			UnityMasterServer.Instance.rpcFinished = false;
			UnityMasterServer.Instance.networkView.RPC("TakeSlot", RPCMode.AllBuffered, slot, Network.player);
		}
		else
		{
			if(UnityMasterServer.Instance.GetPlayerDataByNetworkPlayer(Network.player).slot > -1)
			{
				_interactionEnabled = false;
				UnityMasterServer.Instance.rpcFinished = false;
				UnityMasterServer.Instance.networkView.RPC("LeaveSlot", RPCMode.AllBuffered, Network.player);
			}
		}
	}
}
