namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Returns true when the instance meets the condition.
    /// </summary>
    public delegate bool ConditionCheckDelegate<T>(T instance);
}
