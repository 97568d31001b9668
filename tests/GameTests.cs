using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The local player is the soldier in slot 1, three units in front of Ann's Medusa.</summary>
public class GameTests : Session
{
    public GameTests()
    {
        // Every test starts here: the host creates a room, takes slot 1, a peer named Ann joins
        // into slot 0, and seven seconds pass before the first screen.
        Type("look CreateRoomButton", "click", "wait 1", "look Soldier1Slot", "click", "peer Ann 0", "wait 7", "screen");
    }

    /// <summary>
    /// Looks the slot up through Master and takes the SoldierController on that player's model.
    /// </summary>
    static SoldierController Soldier(int slot)
    {
        return (SoldierController)Master.GetPlayerInSlot(slot).model.GetComponent(typeof(SoldierController));
    }

    /// <summary>
    /// The rig is found by its clone name, so it must have been instantiated from its prefab.
    /// </summary>
    static GameObject Rig { get { return GameObject.Find("OVRPlayerController(Clone)"); } }

    /// <summary>
    /// Gives the clip name only while it still plays, so a body whose animation stopped reads as
    /// null.
    /// </summary>
    static string Playing(Transform body)
    {
        var animation = (Animation)body.GetComponent(typeof(Animation));
        return animation.IsPlaying(animation.playing) ? animation.playing : null;
    }

    [Fact]
    public void TheBodyStandsAtItsSpawnPointWithTheRig()
    {
        Assert.Contains("player Player 0 (0) slot 1 at (0.0, 0.0, 3.0) facing 180 playing Idle", Type("screen"));
        Assert.True(Soldier(1).networkView.isMine);
        Assert.Equal("(0.0, 0.0, 3.0)", Rig.transform.position.ToString());
        Assert.True(((OVRCrosshair)Rig.GetComponent(typeof(OVRCrosshair))).enabled);
        Assert.Contains("player Ann (1) slot 0 at (0.0, 0.0, 0.0)", Type("screen"));
    }

    [Fact]
    public void TheMouseTurnsBodyAndCameraInTheMouseScheme()
    {
        Type("key F2", "mouse 10", "key F2");
        Assert.Equal(PlayerController.CONTROL_SCHEME_MOUSE_BODY, Soldier(1).controlScheme);
        // Starting from the spawn heading of 180, a mouse move of 10 in this scheme must add 30
        // degrees to both body and camera.
        Assert.Equal(210, Soldier(1).transform.rotation.eulerAngles.y, 2);
        Assert.Equal(210, GameObject.Find("OVRCameraController").transform.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void InTheFollowSchemeTheBodyTurnsTowardTheViewOnlyWhileWalking()
    {
        // The camera turns but the body stays at 180 while standing still.
        Type("mouse 30", "wait 1");
        Assert.Equal(180, Soldier(1).transform.rotation.eulerAngles.y, 2);
        Type("key W 20");
        // The range checks that walking turned the body away from 180 toward the view without
        // pinning its angle after 20 steps.
        Assert.InRange(Soldier(1).transform.rotation.eulerAngles.y, 200, 225);
    }

    [Fact]
    public void EachMoveIsPlayedAndSentOnce()
    {
        // Holding W for 3 and then W with LeftShift for 3 must still give one Walking and one
        // Running, so a held move is sent once, not on every repeat; the final wait lets the
        // release send Idle.
        Type("key W 3", "key W+LeftShift 3", "key S", "key S+RightShift", "key A", "key D", "wait 0.1");
        string[] moves = { "Walking", "Running", "WalkingBackwards", "RunningBackwards", "StrafingLeft", "StrafingRight", "Idle" };
        Assert.Equal(moves.Select(move => "HandleAnimation(1, " + move + ") OthersBuffered"), Engine.sent);
        Assert.Equal("Idle", Playing(Soldier(1).transform.Find("Body/Soldier")));
    }

    [Fact]
    public void AReceivedAnimationPlaysOnThatSlotsBody()
    {
        Type("peer Bob 2");
        // Delivers the RPC as if Bob had sent it, so the animation must reach slot 2's body
        // without going through the local player.
        Engine.Receive(GameController.Instance.networkView, "HandleAnimation", 2, "Running");
        Assert.Equal("Running", Playing(Soldier(2).transform.Find("Body/Soldier")));
        Assert.False(Soldier(2).networkView.isMine);
    }

    [Fact]
    public void ASwordHitKillsTheMedusa()
    {
        // Walking forward from three units away brings the soldier within sword reach before the
        // click.
        string hit = Type("key W 21", "click", "screen");
        Assert.Contains("sent HandleSwordHit(1) AllBuffered", hit);
        Assert.Contains("player Ann (1) slot 0 at (0.0, 0.0, 0.0) facing 0 dead", hit);
        Assert.Contains("gui StereoBox [272, 450, 300, 24] The Medusa was slain by Player 0!", hit);
        Assert.Contains("OnKilledMedusa", Engine.logs);
    }

    [Theory]
    [InlineData("W", "at 0.75")]
    [InlineData("W+LeftShift", "at 1")]
    public void FootstepsFollowTheGait(string keys, string volume)
    {
        // Running takes 35 repeats and walking 100 to give the same three footsteps; running steps
        // play at volume 1 and walking ones at 0.75.
        Type("key " + keys + " " + (volume == "at 1" ? 35 : 100));
        Assert.Equal(3, Engine.sounds.Count);
        Assert.All(Engine.sounds, sound => Assert.EndsWith(volume, sound));
    }

    [Fact]
    public void TheGazeOfTheMedusaTurnsASoldierToStone()
    {
        Transform body = Soldier(1).transform.Find("Body/Soldier");
        var rig = (OVRPlayerController)Rig.GetComponent(typeof(OVRPlayerController));
        Soldier(1).OnGazeHit();
        Assert.Equal("Stone", body.Find("SoldierRigged:Head").renderer.material.GetTexture("_Texture2").name);
        Assert.Contains("HandleAnimation(1, Petrified", Engine.sent.Single());
        // The rig cannot move during the stone transition; after 3.1 seconds the blend is full,
        // the body stops animating, acceleration returns to 0.06, and moves then play on the
        // ghost.
        Assert.Equal(0, rig.Acceleration);
        Type("wait 3.1");
        Assert.Equal(1, body.Find("SoldierRigged:Body").renderer.material.GetFloat("_Blend"));
        Assert.Null(Playing(body));
        Assert.Equal(0.06f, rig.Acceleration);
        Type("key W 3");
        Assert.Equal("Walking", Playing(Soldier(1).transform.Find("Body/Ghost(Clone)")));
    }

    [Fact]
    public void AWeaponKillsASoldier()
    {
        Transform body = Soldier(1).transform.Find("Body/Soldier");
        Soldier(1).OnStruckByWeapon();
        // The dead body is detached from the soldier, its only sound is ArrowDeath at volume 1,
        // and the ghost is shown.
        Assert.Null(body.parent);
        Assert.Equal("ArrowDeath at 1", Engine.sounds.Single());
        Assert.Equal("HandleAnimation(1, Death) OthersBuffered", Engine.sent.Single());
        Assert.True(Soldier(1).transform.Find("Body/Ghost(Clone)").gameObject.activeSelf);
    }

    [Fact]
    public void TheHudShowsCrosshairsAndFadesItsMessage()
    {
        Assert.Equal(2, Engine.drawn.Count(drawn => drawn.StartsWith("Texture") && drawn.EndsWith("Crosshair")));
        Hud.currentMessage = "Hello";
        // At 4.9 seconds the message is fully opaque, at 6.5 its alpha has dropped to about a
        // half, and by 8.1 it is gone with the cursor hidden and locked.
        Assert.Contains("Hello RGBA(1.000, 1.000, 1.000, 1.000)", Type("wait 4.9", "screen"));
        Assert.Contains("Hello RGBA(1.000, 1.000, 1.000, 0.5", Type("wait 1.6", "screen"));
        string gone = Type("wait 1.6", "screen");
        Assert.DoesNotContain("Hello", gone);
        Assert.Contains("cursor hidden, locked", gone);
    }

    [Fact]
    public void StoneEffectPutsOnTheStoneAndFadesToWhite()
    {
        var stone = (StoneEffect)Soldier(1).GetComponentInChildren(typeof(StoneEffect));
        stone.renderer.material.color = new Color(0, 0, 0, 1);
        stone.StartTransition();
        Assert.Equal("Stone", stone.renderer.material.mainTexture.name);
        Type("wait 1.5");
        // Halfway through, green has gone from 0 to about 0.5; after 3.1 seconds it has reached 1.
        Assert.Equal(0.5f, stone.renderer.material.color.g, 1);
        Type("wait 1.6");
        Assert.Equal(1, stone.renderer.material.color.g);
    }

    [Fact]
    public void ASpawnPointDrawsARedBox()
    {
        Engine.Send(GameController.Instance.spawnPoints[1], "OnDrawGizmos");
        // Spawn point 1 stands at (0, 0, 3), the soldier's spawn, and its box is 1 by 2 by 1 in
        // red.
        Assert.Equal("WireCube (0.0, 0.0, 3.0) (1.0, 2.0, 1.0) RGBA(1.000, 0.000, 0.000, 1.000)", Engine.gizmos.Single());
    }

    [Fact]
    public void TheAttackHitsOnlyWithinRangeAndAngle()
    {
        Soldier(1).attackAngle = 90;
        // The first click at 15 steps is out of reach; after six more steps it is in reach but the
        // mouse has turned the soldier away past the 90-degree attack angle, so it misses, and
        // turning back by the same amount lets the next click hit.
        Type("key W 15", "click", "wait 1", "key W 6", "key F2", "mouse 60", "click", "wait 1");
        Assert.DoesNotContain("HandleSwordHit(1) AllBuffered", Engine.sent);
        Type("mouse -60", "click");
        Assert.Contains("HandleSwordHit(1) AllBuffered", Engine.sent);
    }

    [Fact]
    public void TheCooldownRefusesAnAttack()
    {
        // The second click comes 0.5 seconds after the first and is refused; the third, 1.1
        // seconds after the first, is accepted, so the cooldown lies between these.
        Type("click", "wait 0.5", "click", "wait 0.6", "click");
        Assert.Equal(2, Engine.sent.Count(sent => sent == "HandleAnimation(1, Attacking) OthersBuffered"));
    }

    [Fact]
    public void NoFootstepsWhileIdleOrDead()
    {
        Type("wait 2");
        Assert.Empty(Engine.sounds);
        Soldier(1).OnStruckByWeapon();
        // Once dead, 60 repeats of walking add no footsteps; the only sound is the death itself.
        Type("key W 60");
        Assert.Equal("ArrowDeath at 1", Engine.sounds.Single());
    }

    [Fact]
    public void RemoteMovesGoToTheGhostOnceTurnedToStone()
    {
        Type("peer Bob 2");
        Transform body = Soldier(2).transform.Find("Body/Soldier");
        Soldier(2).OnGazeHit();
        Type("wait 3.1");
        Engine.Receive(GameController.Instance.networkView, "HandleAnimation", 2, "Running");
        // After the stone transition, Running goes to the ghost, and the later Death leaves it
        // playing there while the stone body stays still.
        Engine.Receive(GameController.Instance.networkView, "HandleAnimation", 2, "Death");
        Assert.Null(Playing(body));
        Assert.Equal("Running", Playing(Soldier(2).transform.Find("Body/Ghost(Clone)")));
    }
}
