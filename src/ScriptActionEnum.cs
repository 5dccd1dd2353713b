/// <summary>
/// One value per script action class, named exactly like the class; SAFactory builds the class a
/// value names.
/// </summary>
public enum ScriptActionEnum
{
    SAEndChapter,
    SAHide,
    SAHideBlur,
    SAIfGoto,
    SALogAction,
    SALogQuizAnswer,
    SANextScene,
    SAPlayAnimation,
    SAPlaySound,
    SARepeatPoint,
    SASetState,
    SAShow,
    SAShowBlur,
    SAShowQuiz,
    SAStartChapter,
    SAStopAnimation,
    SAStopSound,
    SAWaitAnimationFinish,
    SAWaitChapterSelected,
    SAWaitNext,
    SAWaitQuizSelected,
    SAWaitSmileSelected,
    SAWaitSoundFinish,
    SAWaitTime,
    SAWaitTimeMS
}
