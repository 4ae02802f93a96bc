namespace SLPegSolitaire
{
    /// <summary>
    /// Game outcome (win, lose, continue)
    /// </summary>
    public enum Outcome
    {
        /// <summary>
        /// Win is 0, so an unset Outcome, such as on new GameStateEventArgs, reads as Win rather
        /// than Continue.
        /// </summary>
        Win = 0,
        Lose,
        Continue
    }
}
