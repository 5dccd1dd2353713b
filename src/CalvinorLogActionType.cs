/// <summary>
/// What a CalvinorLogAction logs when its button is clicked.
/// </summary>
public enum CalvinorLogActionType
{
    GENERIC,
    NEXT,
    BACK,
    SUBTITLES,
    MOOD,
    QUIZ
}
