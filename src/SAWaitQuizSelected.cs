/*
 * Holds the script until the quiz tagged Quiz has a selection, finding that quiz again on each
 * Tick; if no quiz is found, the wait ends.
 */
using UnityEngine;

public class SAWaitQuizSelected : ScriptActionBase
{
	public SAWaitQuizSelected(ScriptActionConfig cfg) : base(cfg) { }

    public override bool Tick()
    {
		GameObject quizGO = Singles.GetTagged("Quiz");
		if(quizGO == null)
		{
			return false;
		}

		QuizController quiz = quizGO.GetComponent<QuizController>();
		if(quiz != null)
		{
			return quiz.Selected == null;
		}
		
		QuizMultiController quizMulti = quizGO.GetComponent<QuizMultiController>(); 
		if(quizMulti != null)
		{
			// A multi quiz that has not fully appeared, or that allows zero answers, ends the wait
			// at once.
			if(!quizMulti.AppearedCompletely)
			{
				return false;
			}
			if(quizMulti.AllowZeroAnswers)
			{
				return false;
			}
			return (quizMulti.Selected.Count == 0);
		}

		return false;
    }
}
