using System.Collections.Generic;
using TaldeTec;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TaldeTecTests
{
    /// <summary>
    /// Appends its label to the shared log on each raise, then runs onRaise, which lets a test act
    /// from inside a raise.
    /// </summary>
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

        // The log follows registration order: gone was removed before the raise and third during
        // it, so neither was called.
        Assert.Equal(new List<string> { "first", "second" }, log);
    }
    [Fact]
    public void GameEventToUnityEventForwardsOnlyWhileEnabled()
    {
        Engine.Reset();
        GameEvent gameEvent = new GameEvent();
        int calls = 0;
        GameObject gameObject = new GameObject("forward");
        // The object starts inactive, so the component does not wake before its event and response
        // are set; SetActive(true) then wakes and enables it.
        gameObject.SetActive(false);
        GameEventToUnityEvent forward = gameObject.AddComponent<GameEventToUnityEvent>();
        forward.gameEvent = gameEvent;
        forward.response = new UnityEvent();
        forward.response.AddListener(() => calls++);
        gameObject.SetActive(true);
        gameEvent.Raise();
        forward.enabled = false;
        gameEvent.Raise();
        // Once the component is disabled, the second raise is not forwarded, so calls stays 1.
        Assert.Equal(1, calls);
    }

    [Fact]
    public void AssetReferenceReadsAndWritesItsConstantOrItsVariable()
    {
        IntReference constant = new IntReference { constantValue = 3 };
        // Without useConstant changed, the reference both writes and reads its own constant.
        constant.SetValue(4);
        Assert.Equal(4, (int)constant);

        // An int converts implicitly to an IntVariable; a reference with useConstant false then
        // reads and writes through to that shared variable.
        IntVariable variable = 5;
        IntReference shared = new IntReference { useConstant = false, variable = variable };
        Assert.Equal(5, shared.value);
        shared.SetValue(6);
        Assert.Equal(6, variable.value);
    }

    /// <summary>
    /// Records the object that Singleton hands to SetInstance, so the test can inspect it.
    /// </summary>
    class Probe : Singleton
    {
        public static GameObject instance;

        protected override void SetInstance(GameObject gameObject)
        {
            instance = gameObject;
        }
    }

    [Fact]
    public void SingletonPrefabIsInstantiatedBeforeTheSceneKeepingItsName()
    {
        Engine.Reset();
        GameObject prefab = new GameObject("Audio");
        // The prefab is inactive, so Probe does not wake on the prefab itself.
        prefab.SetActive(false);
        prefab.AddComponent<Probe>();
        Resources.Add("Singletons/", prefab);
        Engine.Start(typeof(Singleton).Assembly);
        // NotSame shows a copy was used, and since the stub's clone appends (Clone) to a copy's
        // name, the name check shows that the copy ends up named Audio.
        Assert.NotSame(prefab, Probe.instance);
        Assert.Equal("Audio", Probe.instance.name);
        Assert.True(Probe.instance.activeSelf);
    }
}
