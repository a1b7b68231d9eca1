namespace Manager
{
    /// <summary>
    /// Button the operator pressed in a message dialog; the values are those of the dialog library's results.
    /// </summary>
    public enum ManagerMessageDialogResult
    {
        Negative = 0,
        Affirmative = 1,
        Affermative = 1,
        Ok = 1,
        Yes = 1,
        Left = 1
    }
}
