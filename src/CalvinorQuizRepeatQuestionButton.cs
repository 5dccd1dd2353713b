/*
 * Repeat-question button reachable through Singles. On click it asks the object tagged Quiz to
 * repeat its question. Only if that works does it set WasClicked and send CalvinorAction.
 */
using UnityEngine;

public class CalvinorQuizRepeatQuestionButton : MonoBehaviour
{
    /// <summary>
    /// Set on a successful click and never reset in this class.
    /// </summary>
    public bool WasClicked = false;

    public static CalvinorQuizRepeatQuestionButton THIS
    {
        get => Singles.Get<CalvinorQuizRepeatQuestionButton>();
    }

    public void Clicked()
    {
        if (!RepeatQuestion())
            return;
        WasClicked = true;
        gameObject.SendMessage("CalvinorAction");
    }

    bool RepeatQuestion()
    {
        // Tries QuizController first, then QuizMultiController. Returns false when no tagged
        // object exists or it has neither component.
        GameObject quiz = Singles.GetTagged("Quiz", false);
        if (quiz == null)
            return false;

        var singleChoice = quiz.GetComponent<QuizController>();
        if (singleChoice != null)
        {
            singleChoice.RepeatQuestion();
            return true;
        }

        var multiChoice = quiz.GetComponent<QuizMultiController>();
        if (multiChoice != null)
        {
            multiChoice.RepeatQuestion();
            return true;
        }
        return false;
    }
}
