using System.Collections;

namespace Manager.Controls
{
    /// <summary>
    /// Gives the suggestions of an auto-complete box for the text typed.
    /// </summary>
    public interface ISuggestionProvider
    {
        IEnumerable GetSuggestions(string filter);
    }
}
