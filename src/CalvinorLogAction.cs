/*
 * Sends one action entry to CalvinorBackend.THIS.LogAction. CalvinorAction checks Active and
 * passes the serialized fields to DoLog, which chooses the logged type and text from the enum
 * value. Subclasses can override CalvinorAction and still call DoLog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Uween;

public class CalvinorLogAction : MonoBehaviour {
    
    public CalvinorLogActionType Log;
    public string ActionType;
    public string ActionInfo;
    public bool Active = true;

    /// <summary>
    /// When Active is false, nothing is logged.
    /// </summary>
    public virtual void CalvinorAction() {
        if( !Active ) {
            return;
        }

        DoLog( Log, ActionType, ActionInfo );
    }

    /// <summary>
    /// Enum values without a case here log nothing.
    /// </summary>
    protected void DoLog( CalvinorLogActionType log, string actionType, string actionInfo ) {
        switch( log ) {
            case CalvinorLogActionType.GENERIC:
                CalvinorBackend.THIS.LogAction( actionType, actionInfo );
                break;
            case CalvinorLogActionType.NEXT:
                // With ActionIndex 3 and an empty actionInfo, the logged text is "další (action
                // 3)".
                if( SceneScript.THIS != null ) {
                    // The default text is used only when the actionInfo parameter is exactly empty.
                    CalvinorBackend.THIS.LogAction( actionType, actionInfo == "" ? "další (action " + SceneScript.THIS.ActionIndex + ")" : actionInfo );
                } else {
                    CalvinorBackend.THIS.LogAction( actionType, actionInfo == "" ? "další" : actionInfo );
                }
                break;
            case CalvinorLogActionType.BACK:
                CalvinorBackend.THIS.LogAction( actionType, actionInfo == "" ? "zpět" : actionInfo );
                break;
            case CalvinorLogActionType.SUBTITLES:
                // The message depends on the Subtitles value read at this point, since this method
                // does not change it.
                if( CalvinorState.THIS.Subtitles ) {
                    CalvinorBackend.THIS.LogAction( "SUBTITLES TOGGLE", "titulky vypnuty" );
                } else {
                    CalvinorBackend.THIS.LogAction( "SUBTITLES TOGGLE", "titulky zapnuty" );
                }
                break;
            case CalvinorLogActionType.MOOD:
                // Uses the first SmileScaleController found in the scene.
                var s = FindObjectOfType<SmileScaleController>();
                CalvinorBackend.THIS.LogAction( "MOOD", "mood rating " + s.Selected.MoodValue );
                break;
            case CalvinorLogActionType.QUIZ:
                var q = FindObjectOfType<QuizController>();
                // If nothing is selected, the null-conditional gives null and the text is just
                // "quiz ".
                CalvinorBackend.THIS.LogAction( "QUIZ", "quiz " + q.Selected?.LogOption);
                break;
        }
    }
}
