/*
 * Log action that chooses between two log entries by the global state AnimFinished. It sends the
 * inherited entry when that state reads "true", and the second entry otherwise.
 */
using UnityEngine;
using UnityEngine.Playables;


public class CalvinorLog2ActionAnim : CalvinorLogAction
{
    [Tooltip("Log that will be sent if AnimationDirector is still playing")]
    public CalvinorLogActionType Log2;
    [Tooltip("Log that will be sent if AnimationDirector is still playing")]
    public string ActionType2;
    [Tooltip("Log that will be sent if AnimationDirector is still playing")]
    public string ActionInfo2;

    public PlayableDirector AnimationDirector;

    public override void CalvinorAction()
    {
        if (!Active) return;

        // Compared case-insensitively, so "True" also counts. Any other value, including an empty
        // one, selects the second entry.
        if (CalvinorState.THIS.GetGlobalState("AnimFinished").ToLower() == "true")
        {
            DoLog(Log, ActionType, ActionInfo);
        }
        else
        {
            DoLog(Log2, ActionType2, ActionInfo2);
        }
    }
}
