/*
 * Checks the event hub: AddListener registers a callback per event type, and PostNotification
 * calls the listeners of that type in the order they were added, passing the payload. Each test
 * resets the engine and creates a fresh manager. All listeners write into one shared list, so each
 * assertion reads the order of calls across every listener.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZennoVia.EventManager;

public class EventManagerTests : HostTest
{
    /// <summary>
    /// Writes "name:event:param" into the list the test hands it, then runs an optional hook so a
    /// test can act in the middle of a post.
    /// </summary>
    class Listener : MonoBehaviour
    {
        public List<string> heard;
        public System.Action onHear;

        public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
        {
            // With a null param the entry ends in a bare colon, as in "a:CLEAR_STAGE:", which the
            // later assertions expect.
            heard.Add(name + ":" + eventType + ":" + param);
            onHear?.Invoke();
        }
    }

    readonly List<string> heard = new List<string>();
    readonly M_EventManager events;

    public EventManagerTests()
    {
        Engine.Reset();
        events = new GameObject("Events").AddComponent<M_EventManager>();
    }

    Listener Listen(string name, EnumList.EVENT_TYPE eventType)
    {
        var listener = new GameObject(name).AddComponent<Listener>();
        // Every listener shares the test's list, so one list shows the call order across
        // listeners.
        listener.heard = heard;
        events.AddListener(eventType, listener.OnEvent);
        return listener;
    }

    [Fact]
    public void PostCallsListenersInOrderWithTheirPayload()
    {
        Listen("a", EnumList.EVENT_TYPE.GAIN_COIN);
        Listen("b", EnumList.EVENT_TYPE.GAIN_COIN);
        Listen("c", EnumList.EVENT_TYPE.GAME_OVER);
        // c listens for GAME_OVER and stays silent. The payload 5 appears as the ":5" suffix.
        events.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, null, 5);
        Assert.Equal(new[] { "a:GAIN_COIN:5", "b:GAIN_COIN:5" }, heard);
    }

    [Fact]
    public void ListenersAddedOrDestroyedWhilePostingDoNotBreakThePost()
    {
        var first = Listen("a", EnumList.EVENT_TYPE.CLEAR_STAGE);
        var second = Listen("b", EnumList.EVENT_TYPE.CLEAR_STAGE);
        var third = Listen("c", EnumList.EVENT_TYPE.CLEAR_STAGE);
        // The hook clears itself so it runs only once. During the first post it destroys b and
        // registers d.
        first.onHear = () =>
        {
            first.onHear = null;
            Object.DestroyImmediate(second.gameObject);
            Listen("d", EnumList.EVENT_TYPE.CLEAR_STAGE);
        };
        events.PostNotification(EnumList.EVENT_TYPE.CLEAR_STAGE, null);
        // b is destroyed before its turn and is skipped. d, added during the post, is not called
        // in that post.
        Assert.Equal(new[] { "a:CLEAR_STAGE:", "c:CLEAR_STAGE:" }, heard);
        heard.Clear();
        events.PostNotification(EnumList.EVENT_TYPE.CLEAR_STAGE, null);
        // On the next post d is called after a and c, in registration order.
        Assert.Equal(new[] { "a:CLEAR_STAGE:", "c:CLEAR_STAGE:", "d:CLEAR_STAGE:" }, heard);
    }

    [Fact]
    public void RemoveAllExceptEventKeepsOnlyThatEvent()
    {
        Listen("a", EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
        Listen("b", EnumList.EVENT_TYPE.GAME_OVER);
        // Only listeners of the kept event survive, so posting GAME_OVER afterwards records
        // nothing.
        events.RemoveAllExceptEvent(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
        events.PostNotification(EnumList.EVENT_TYPE.GAME_OVER, null);
        events.PostNotification(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, null);
        Assert.Equal(new[] { "a:INIT_EVENT_LISTENER_IN_MANAGER:" }, heard);
    }
}
