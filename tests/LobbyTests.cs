/*
 * Tests the lobby by typing the same commands a user would (add a room, look at a button, click,
 * wait, take a screen) and checking the printed screen text. The debug-mode test uses GUI clicks
 * at screen coordinates and Enter instead. Each test starts from a fresh lobby.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests : Session
{
    [Fact]
    public void RefreshSearchesThenListsTheRooms()
    {
        Assert.Contains("text NoRoomsText: No rooms found.", Type("screen"));
        // The screen taken right after the click shows Searching...; the room list only appears
        // once "wait 1" has passed.
        Assert.Contains("text RefreshRoomButton: Searching...", Type("room Alpha 2", "look RefreshRoomButton", "click", "screen"));
        string listed = Type("wait 1", "screen");
        Assert.Contains("text RefreshRoomButton: Refresh", listed);
        Assert.Contains("text RoomButton1: Alpha (2/5)", listed);
        Assert.DoesNotContain("NoRoomsText", listed);
        Assert.DoesNotContain("RoomButton2", listed);
        // The gaze moves away and across HelpButton before the second click, and the asserts check
        // that only the Refresh label changes back to Searching...
        string again = Type("look", "look HelpButton", "look RefreshRoomButton", "click", "screen");
        Assert.Contains("text RefreshRoomButton: Searching...", again);
        Assert.Contains("text HelpButton: Help", again);
    }

    [Fact]
    public void ArrowsScrollAndLightOnlyWhenTheyCanMove()
    {
        // Five rooms fill four rows. The top arrow cannot move at first, so looking at it and
        // clicking it lights nothing.
        Type("room A 1", "room B 1", "room C 1", "room D 1", "room E 1", "look RefreshRoomButton", "click", "wait 1", "look");
        Assert.DoesNotContain("lit", Type("look TopArrowButton", "click", "screen"));
        // With A first, the bottom arrow can still move, so it lights. One click shifts the rows
        // by one, leaving B in row 1 and E in row 4.
        string down = Type("look", "look BottomArrowButton", "click", "screen");
        Assert.Contains("lit BottomArrowButton", down);
        Assert.Contains("text RoomButton1: B (1/5)", down);
        Assert.Contains("text RoomButton4: E (1/5)", down);
        // E is already the last row, so the bottom arrow no longer lights, while the top arrow
        // scrolls back to A.
        Assert.DoesNotContain("lit", Type("look", "look BottomArrowButton", "click", "screen"));
        Assert.Contains("text RoomButton1: A (1/5)", Type("look", "look TopArrowButton", "click", "screen"));
    }

    [Fact]
    public void CreateRoomOpensTheRoomWithThePlayer()
    {
        string room = Type("look CreateRoomButton", "click", "wait 1", "screen");
        Assert.Contains("level Room", room);
        Assert.Contains("text RoomNameText: Room: " + Master.roomId, room);
        // A new room lists the local player without a seat, as slot -1.
        Assert.Contains("player Player 0 (0) slot -1", room);
        // Single also fails if the host list holds anything besides the new room.
        Assert.Equal(Master.roomId, MasterServer.PollHostList().Single().gameName);
    }

    [Fact]
    public void JoinsOnlyARoomThatIsNotFull()
    {
        Type("room Full 5", "room Open 2", "look RefreshRoomButton", "click", "wait 1", "look");
        // A room already at 5 players cannot be joined, so the click leaves the player in the
        // Lobby.
        string full = Type("look RoomButton1", "click", "wait 1", "screen");
        Assert.Contains("level Lobby", full);
        Assert.DoesNotContain("lit", full);
        string joined = Type("look", "look RoomButton2", "click", "wait 1", "screen");
        Assert.Contains("text RoomNameText: Room: Open", joined);
        Assert.Contains("player Player 2 (2) slot -1", joined);
    }

    [Fact]
    public void GazeLightsAButtonUntilLookingAway()
    {
        Transform help = GameObject.Find("HelpButton").transform;
        Type("look HelpButton");
        Assert.True(help.Find("Highlight").gameObject.activeSelf);
        // The Marble's red channel rises from 0.25 to 0.5 while the button is looked at.
        Assert.Equal(0.5f, help.Find("Marble").renderer.material.color.r);
        Type("look");
        Assert.False(help.Find("Highlight").gameObject.activeSelf);
        Assert.Equal(0.25f, help.Find("Marble").renderer.material.color.r);
    }

    [Fact]
    public void DebugModeTakesGuiClicksAndSelectsByGazeWithEnterOnly()
    {
        Levels.Start(true);
        Assert.Contains("cursor shown\n", Type("screen"));
        // Clicking GUI point (200, 20) refreshes the list. Alpha's button rect [10, 50, 200, 30]
        // covers x 10 to 210 and y 50 to 80.
        Assert.Contains("gui Button [10, 50, 200, 30] Alpha (2/5)", Type("room Alpha 2", "gui 200 20", "wait 1", "screen"));
        // (20, 60) lies inside Alpha's rect, so this click joins Alpha.
        Assert.Contains("text RoomNameText: Room: Alpha", Type("gui 20 60", "wait 1", "screen"));
        Type("gui 300 50", "wait 1", "look CreateRoomButton", "click", "wait 1");
        // In debug mode a gaze click does not act, so the level stays Lobby.
        Assert.Equal("Lobby", Engine.level);
        Assert.Contains("level Room", Type("enter", "wait 1", "screen"));
        // From the Room, (300, 50) returns to the Lobby and (20, 20) creates a new room.
        Assert.Contains("level Room", Type("gui 300 50", "wait 1", "gui 20 20", "wait 1", "screen"));
    }
}
