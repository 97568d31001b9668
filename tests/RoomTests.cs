/*
 * Tests the room screen. Slots are taken by gaze clicks, peers are added with "peer Name slot",
 * and RPCs are delivered through Arrive. The tests check slot labels, the RPCs sent, the status
 * text, and the master's rpcFinished, readyForMatch and timeUntilMatch fields.
 */
using UnityEngine;
using Xunit;

public class RoomTests : Session
{
    /// <summary>
    /// Runs after the base constructor, so each test begins in a newly created room with the local
    /// player unseated.
    /// </summary>
    public RoomTests()
    {
        Type("look CreateRoomButton", "click", "wait 1");
    }

    [Fact]
    public void ATakenSlotShowsThePlayersName()
    {
        string taken = Type("look Soldier2Slot", "click", "screen");
        Assert.Contains("text Soldier2Slot: Player 0", taken);
        // The click sends the slot number and the local player's id, buffered for all peers.
        Assert.Contains("sent TakeSlot(2, 0) AllBuffered", taken);
        Assert.True(Master.rpcFinished);
    }

    [Fact]
    public void ClickingATakenSlotLeavesOnesOwn()
    {
        // Ann holds slot 0, which the screen shows as MedusaSlot. Clicking her slot does not take
        // it; the local player leaves Soldier2Slot instead.
        string left = Type("look Soldier2Slot", "click", "peer Ann 0", "look", "look MedusaSlot", "click", "screen");
        Assert.Contains("text Soldier2Slot: Open", left);
        Assert.Contains("text MedusaSlot: Ann", left);
        Assert.Contains("sent LeaveSlot(0) AllBuffered", left);
    }

    [Fact]
    public void TheStatusTextCountsDownIntoTheMatch()
    {
        Assert.Contains("text NextRoundText: Waiting for players...", Type("screen"));
        Assert.Contains("text NextRoundText: Waiting for Medusa...", Type("look Soldier1Slot", "click", "screen"));
        // The countdown starts at 5 seconds; after 2.5 s it has 2.5 left, which prints as 2.
        Assert.Contains("text NextRoundText: Starts in: 2 seconds...", Type("peer Ann 0", "wait 2.5", "screen"));
        // Another 2.5 s runs the countdown out, and the Game level loads.
        Assert.Contains("level Game", Type("wait 2.5", "screen"));
    }

    [Fact]
    public void APlayerWithoutASlotWaitsForTheNextRound()
    {
        Type("peer Ann 0", "peer Bob 1");
        // Both peers hold slots, so the unseated local player stays in the Room when StartMatch
        // arrives.
        Arrive("StartMatch");
        string waiting = Type("wait 1", "screen");
        Assert.Contains("level Room", waiting);
        Assert.Contains("text WaitingForGame: Waiting for next round...", waiting);
        Assert.DoesNotContain("Soldier1Slot", waiting);
    }

    [Fact]
    public void BackToTheLobbyTakesTheRoomOffTheList()
    {
        Assert.Contains("level Lobby", Type("look LobbyButton", "click", "wait 1", "screen"));
        Assert.Empty(MasterServer.PollHostList());
        Assert.Empty(Master.players);
        Assert.False(Master.joinedroom);
    }

    [Fact]
    public void TheDebugGuiTakesSlotsAndShowsTheCountdown()
    {
        Levels.Start(true);
        // (20, 20) creates a room from the debug lobby, and (150, 85) takes slot 1.
        Type("gui 20 20", "wait 1", "gui 150 85", "peer Ann 0", "wait 1");
        Assert.Equal(1, Master.GetPlayerDataByNetworkPlayer(Network.player).slot);
        Assert.Contains("gui Label [10, 240, 200, 30] Time to match: ", Type("screen"));
        Assert.Contains("level Lobby", Type("gui 300 50", "wait 1", "screen"));
    }

    [Fact]
    public void ATakenSlotIsRefusedToAnotherPlayer()
    {
        Type("peer Ann 0", "look MedusaSlot", "click");
        Assert.Equal(-1, Master.GetPlayerDataByNetworkPlayer(Network.player).slot);
        // A TakeSlot for Ann's slot 0 from another player also leaves Ann in place.
        Arrive("TakeSlot", 0, new NetworkPlayer(2));
        Assert.Equal("Ann", Master.GetPlayerInSlot(0).name);
    }

    [Fact]
    public void OnlyTheLocalPlayersRpcEndsTheWait()
    {
        // The flag is reset here so that only the clicks below can set it.
        Master.rpcFinished = false;
        Type("peer Ann 0");
        Assert.False(Master.rpcFinished);
        Type("look Soldier1Slot", "click");
        Assert.True(Master.rpcFinished);
    }

    [Fact]
    public void TheMatchIsReadyOnlyWithTheMedusaAndEveryPlayerSeated()
    {
        Type("look Soldier1Slot", "click", "peer Ann 2", "wait 0.1");
        Assert.False(Master.readyForMatch);
        // Bob is unseated, so the match is not ready even with the Medusa seat filled.
        Type("peer Bob -1", "look", "look MedusaSlot", "click", "wait 0.1");
        Assert.Equal(0, Master.GetPlayerDataByNetworkPlayer(Network.player).slot);
        Assert.False(Master.readyForMatch);
        Arrive("TakeSlot", 3, new NetworkPlayer(2));
        Type("wait 0.1");
        // The flag turns true only once the remaining player is seated.
        Assert.True(Master.readyForMatch);
    }

    [Fact]
    public void LeavingASlotResetsTheCountdown()
    {
        Type("look Soldier1Slot", "click", "peer Ann 0", "wait 2");
        // 5 minus 2 seconds leaves about 3, so the bound is 3.1.
        Assert.True(Master.timeUntilMatch < 3.1f);
        Arrive("LeaveSlot", new NetworkPlayer(1));
        Type("wait 0.1");
        Assert.False(Master.readyForMatch);
        Assert.Equal(5f, Master.timeUntilMatch);
    }
}
