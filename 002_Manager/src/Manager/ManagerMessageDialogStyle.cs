namespace Manager
{
    /// <summary>
    /// Buttons of a message dialog; the values are those of the dialog library's styles.
    /// </summary>
    public enum ManagerMessageDialogStyle
    {
        Affirmative = 0,
        Affermative = 0,
        Info = 0,
        AffirmativeAndNegative = 1,
        AffermativeNegative = 1,
        OkAndCancel = 1,
        AffirmativeAndNegativeAndSingleAuxiliary = 2,
        OkCancelAndAuxiliary = 2
    }
}
