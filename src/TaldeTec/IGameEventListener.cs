namespace TaldeTec
{
    /// <summary>
    /// Interface for listening to the raising of a game event.
    /// </summary>
    public interface IGameEventListener
    {
        /// <summary>
        /// Method called when the raising of the game event is detected.
        /// </summary>
        void OnEventRaised();
    }
}
