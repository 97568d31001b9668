using UnityEngine;

/// <summary>
/// Puts the local player into the Game level at its slot's spawn point with a headset rig, and runs the
/// game's RPCs on the players' bodies. Prefabs and spawn points are indexed by slot; slot 0 is the Medusa.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController Instance;

    public GameObject controllerPrefab;
    public GameObject[] playerPrefabs;
    public SpawnPoint[] spawnPoints;
    public Material shieldMirrorMaterial;

    private PlayerData _localPlayer;
    private GameObject _body;
    private GameObject _controller;
    private float _spawnRotation;
    private bool _isInitialized = false;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _localPlayer = UnityMasterServer.Instance.GetPlayerDataByNetworkPlayer(Network.player);
        Transform spawnPoint = spawnPoints[_localPlayer.slot].transform;
        _body = (GameObject)Network.Instantiate(playerPrefabs[_localPlayer.slot], spawnPoint.position, spawnPoint.rotation, 0);
        _controller = (GameObject)Instantiate(controllerPrefab, spawnPoint.position, spawnPoint.rotation);
        _spawnRotation = spawnPoint.rotation.eulerAngles.y;
    }

    private void Update()
    {
        // The body's own Start registers it as its slot's model; Init needs that Start to have run.
        if (!_isInitialized && _localPlayer.model == _body)
        {
            _isInitialized = true;
            PlayerController playerController = (PlayerController)_body.GetComponent(typeof(PlayerController));
            playerController.Init(_controller, _spawnRotation);
        }
    }

    public void AddPlayerReference(GameObject player, int slot)
    {
        UnityMasterServer.Instance.GetPlayerInSlot(slot).model = player;
    }

    public Material GetShieldMirrorMaterial()
    {
        return shieldMirrorMaterial;
    }

    [RPC]
    private void HandleAnimation(int slot, string animation)
    {
        GetPlayerController(slot).SetAnimation(animation);
    }

    [RPC]
    private void HandleSwordHit(int slot)
    {
        UnityMasterServer.Instance.GetPlayerInSlot(0).isDead = true;
        GetPlayerController(0).OnStruckByWeapon();
        ((SoldierController)GetPlayerController(slot)).OnKilledMedusa();
        Hud.currentMessage = "The Medusa was slain by " + UnityMasterServer.Instance.GetPlayerInSlot(slot).name + "!";
    }

    private PlayerController GetPlayerController(int slot)
    {
        return (PlayerController)UnityMasterServer.Instance.GetPlayerInSlot(slot).model.GetComponentInChildren(typeof(PlayerController));
    }
}
