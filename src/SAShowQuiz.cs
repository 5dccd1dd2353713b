/*
 * Shows the scene's quiz, a single-choice one if present and otherwise a multi-choice one, and
 * waits until it has fully appeared; Revert hides it.
 */
using UnityEngine;

public class SAShowQuiz : ScriptActionBase
{
	QuizController quiz;
	QuizMultiController quizMulti;

	public SAShowQuiz(ScriptActionConfig cfg) : base(cfg) { }

    public override void Start()
    {
		quiz = UFind.First<QuizController>(false);
		if(quiz == null)
		{
			quizMulti = UFind.First<QuizMultiController>(false);
			quizMulti?.Show();
		}
		else
		{
			quiz.Show();
		}
    }

	public override bool Tick()
	{
		if(quiz == null)
		{
			if(quizMulti == null)
			{
				// With no quiz in the scene, the action ends at once.
				return false;
			}
			return (!quizMulti.AppearedCompletely);
		}
		return (!quiz.AppearedCompletely);
	}

    public override void Revert()
	{
		quiz?.Hide();
		quizMulti?.Hide();
    }
}
