/*
 * Logs the player's quiz answer once one is given, preferring a single-choice quiz over a
 * multi-choice one when both exist.
 */
using UnityEngine;

public class SALogQuizAnswer : ScriptActionBase
{
	QuizController quiz;
	QuizMultiController quizMulti;

	public SALogQuizAnswer(ScriptActionConfig cfg) : base(cfg) { }

    public override void Start()
    {
		quiz = UFind.First<QuizController>(false);
		quizMulti = UFind.First<QuizMultiController>(false);
    }

	public override bool Tick()
	{
		if(quiz != null)
		{
			if(quiz.Selected == null)
			{
				return true;
			}
			quiz.LogAnswer();
			return false;
		}
		else if(quizMulti != null)
		{
			// An empty selection blocks logging unless the multi quiz allows zero answers.
			if(!quizMulti.AllowZeroAnswers && (quizMulti.Selected.Count == 0))
			{
				return true;
			}
			quizMulti.LogAnswer();
			return false;
		}

		return false;
	}
}
