namespace SolsaTix.Enums {
    #region Enumerator ObjectDisplayView
    /// <summary>
    /// Instructs on whether data or selected from model or profile or section
    /// </summary>
    public enum ObjectDisplayView {
        /// <summary>
        /// Plan and Model are separate members, so code testing for one does not match the other.
        /// </summary>
        Plan,
        Model,
        Profile,
        Section
    };
    #endregion
}
