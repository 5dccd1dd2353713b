/// <summary>
/// Builds a scene script's actions from their configs.
/// </summary>
public static class SAFactory
{
    /// <summary>
    /// One new action per config, of the class its action names, in order; a null script gives
    /// no actions.
    /// </summary>
    public static IScriptAction[] Build(ScriptActionConfig[] script)
    {
        // The result is never null, even for a null script.
        if (script == null)
        {
            return new IScriptAction[0];
        }
        // Slot i holds the action for config i, so the actions keep the script's order. An empty
        // config array gives an empty action array.
        IScriptAction[] actions = new IScriptAction[script.Length];
        for (int i = 0; i < script.Length; i++)
        {
            // Each config is passed to Create as it is; a null entry throws there when its action
            // is read.
            actions[i] = Create(script[i]);
        }
        return actions;
    }

    static IScriptAction Create(ScriptActionConfig cfg)
    {
        // Each ScriptActionEnum value maps to the class of the same name, built with its config. A
        // value added to the enum needs a case here, or Build throws for it.
        switch (cfg.action)
        {
            case ScriptActionEnum.SAEndChapter: return new SAEndChapter(cfg);
            case ScriptActionEnum.SAHide: return new SAHide(cfg);
            case ScriptActionEnum.SAHideBlur: return new SAHideBlur(cfg);
            case ScriptActionEnum.SAIfGoto: return new SAIfGoto(cfg);
            case ScriptActionEnum.SALogAction: return new SALogAction(cfg);
            case ScriptActionEnum.SALogQuizAnswer: return new SALogQuizAnswer(cfg);
            case ScriptActionEnum.SANextScene: return new SANextScene(cfg);
            case ScriptActionEnum.SAPlayAnimation: return new SAPlayAnimation(cfg);
            case ScriptActionEnum.SAPlaySound: return new SAPlaySound(cfg);
            case ScriptActionEnum.SARepeatPoint: return new SARepeatPoint(cfg);
            case ScriptActionEnum.SASetState: return new SASetState(cfg);
            case ScriptActionEnum.SAShow: return new SAShow(cfg);
            case ScriptActionEnum.SAShowBlur: return new SAShowBlur(cfg);
            case ScriptActionEnum.SAShowQuiz: return new SAShowQuiz(cfg);
            case ScriptActionEnum.SAStartChapter: return new SAStartChapter(cfg);
            case ScriptActionEnum.SAStopAnimation: return new SAStopAnimation(cfg);
            case ScriptActionEnum.SAStopSound: return new SAStopSound(cfg);
            case ScriptActionEnum.SAWaitAnimationFinish: return new SAWaitAnimationFinish(cfg);
            case ScriptActionEnum.SAWaitChapterSelected: return new SAWaitChapterSelected(cfg);
            case ScriptActionEnum.SAWaitNext: return new SAWaitNext(cfg);
            case ScriptActionEnum.SAWaitQuizSelected: return new SAWaitQuizSelected(cfg);
            case ScriptActionEnum.SAWaitSmileSelected: return new SAWaitSmileSelected(cfg);
            case ScriptActionEnum.SAWaitSoundFinish: return new SAWaitSoundFinish(cfg);
            case ScriptActionEnum.SAWaitTime: return new SAWaitTime(cfg);
            case ScriptActionEnum.SAWaitTimeMS: return new SAWaitTimeMS(cfg);
            // This includes any integer cast to the enum that matches none of its values. The
            // exception leaves Build, so no partial array is returned.
            default: throw new System.ArgumentException("Unknown script action " + cfg.action);
        }
    }
}
