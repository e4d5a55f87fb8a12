namespace Assets.Scripts.Game.UI
{
    /// <summary>
    /// The game's UI namespace, which MoveScript and DivingScript import. The UI classes they use
    /// (UIManager, GsUIForm, EventTriggerListener) are global, so it holds only this marker.
    /// </summary>
    internal static class GameUI
    {
    }
}
