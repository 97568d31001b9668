using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds, creates and joins rooms through the master server, keeps the room's players and their slots, and
/// starts the match once the Medusa and every player are seated. One instance lives across levels.
/// </summary>
public class UnityMasterServer : MonoBehaviour
{
	const string GAME_TYPE = "MedusaRoom";
	const float MATCH_DELAY = 5f;
	public static UnityMasterServer Instance;
	public bool debug = false;
	public int maxPlayers = 5;
	/// <summary>
	/// Null while a refresh is pending; LobbyGUI rebuilds its buttons once it is set again.
	/// </summary>
	public HostData[] roomList = null;
	public bool joinedroom = false;
	public string roomId;
	public List<PlayerData> players = new List<PlayerData>();
	public bool readyForMatch = false;
	public float timeUntilMatch = MATCH_DELAY;
	/// <summary>
	/// Cleared by RoomGUI before it sends a slot RPC, set when the local player's RPC has run.
	/// </summary>
	public bool rpcFinished = true;
	public bool IsInGame = false;

	void Awake()
	{
		// A reloaded Lobby brings a copy of this object; the first one stays.
		if(Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		UpdateRoomList();
	}

	public void UpdateRoomList()
	{
		roomList = null;
		MasterServer.RequestHostList(GAME_TYPE);
	}

	void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		if(msEvent == MasterServerEvent.HostListReceived)
		{
			roomList = MasterServer.PollHostList();
		}
	}

	public void CreateAndJoinRoom()
	{
		// The creator is the first player, so the server takes one connection fewer.
		Network.InitializeServer(maxPlayers - 1, 25000, false);
	}

	void OnServerInitialized()
	{
		roomId = new System.Random().Next(1000, 10000).ToString();
		MasterServer.RegisterHost(GAME_TYPE, roomId);
		JoinRoom();
	}

	public void ConnectToRoom(HostData room)
	{
		roomId = room.gameName;
		Network.Connect(room);
	}

	void OnConnectedToServer()
	{
		JoinRoom();
	}

	void JoinRoom()
	{
		joinedroom = true;
		networkView.RPC("AddPlayer", RPCMode.AllBuffered, "Player " + Network.player, Network.player);
		Application.LoadLevel("Room");
	}

	[RPC]
	void AddPlayer(string name, NetworkPlayer player)
	{
		PlayerData playerData = new PlayerData();
		playerData.name = name;
		playerData.networkPlayer = int.Parse(player.ToString());
		players.Add(playerData);
	}

	[RPC]
	void TakeSlot(int slot, NetworkPlayer player)
	{
		if(!IsSlotTaken(slot))
		{
			GetPlayerDataByNetworkPlayer(player).slot = slot;
		}
		if(player == Network.player)
		{
			rpcFinished = true;
		}
	}

	[RPC]
	void LeaveSlot(NetworkPlayer player)
	{
		GetPlayerDataByNetworkPlayer(player).slot = -1;
		if(player == Network.player)
		{
			rpcFinished = true;
		}
	}

	public bool IsSlotTaken(int slot)
	{
		return GetPlayerInSlot(slot) != null;
	}

	public PlayerData GetPlayerInSlot(int slot)
	{
		return players.Find(player => player.slot == slot);
	}

	public PlayerData GetPlayerDataByNetworkPlayer(NetworkPlayer networkPlayer)
	{
		return players.Find(player => player.networkPlayer == int.Parse(networkPlayer.ToString()));
	}

	void Update()
	{
		if(!joinedroom || IsInGame)
		{
			return;
		}

		readyForMatch = IsSlotTaken(0) && players.TrueForAll(player => player.slot > -1);
		if(!readyForMatch)
		{
			timeUntilMatch = MATCH_DELAY;
			return;
		}

		timeUntilMatch = Mathf.Max(0f, timeUntilMatch - Time.deltaTime);
		// The room's server decides when the match starts, for every peer.
		if(timeUntilMatch == 0f && Network.isServer)
		{
			networkView.RPC("StartMatch", RPCMode.AllBuffered);
		}
	}

	[RPC]
	void StartMatch()
	{
		IsInGame = true;
		// A player without a slot stays in the Room and waits for the next round.
		if(GetPlayerDataByNetworkPlayer(Network.player).slot > -1)
		{
			Application.LoadLevel("Game");
		}
	}

	public void BackToLobby()
	{
		if(Network.isServer)
		{
			MasterServer.UnregisterHost();
		}
		Network.Disconnect();
		joinedroom = false;
		players.Clear();
		IsInGame = false;
		readyForMatch = false;
		Application.LoadLevel("Lobby");
		UpdateRoomList();
	}
}
