using System.Collections.Generic;
using TaldeTec;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TaldeTecTests
{
    class Listener : IGameEventListener
    {
        public readonly List<string> log;
        public readonly string label;
        public System.Action onRaise;

        public Listener(List<string> log, string label)
        {
            this.log = log;
            this.label = label;
        }

        public void OnEventRaised()
        {
            log.Add(label);
            onRaise?.Invoke();
        }
    }

    [Fact]
    public void GameEventReachesItsListenersButNotOneUnregistered()
    {
        GameEvent gameEvent = new GameEvent();
        List<string> log = new List<string>();
        Listener first = new Listener(log, "first"), second = new Listener(log, "second");
        Listener third = new Listener(log, "third"), gone = new Listener(log, "gone");
        foreach (Listener listener in new[] { first, second, third, gone })
            gameEvent.RegisterListener(listener);
        gameEvent.UnregisterListener(gone);
        // One listener unregisters another during the raise: that one is not called.
        first.onRaise = () => gameEvent.UnregisterListener(third);

        gameEvent.Raise();

        Assert.Equal(new List<string> { "first", "second" }, log);
    }
}
