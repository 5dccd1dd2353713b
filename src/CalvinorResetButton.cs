/*
 * Asks for confirmation through Dialogs. Only on Yes does it send CalvinorAction and reset through
 * CalvinorController.
 */
using UnityEngine;

public class CalvinorResetButton : MonoBehaviour
{
    public void Clicked()
    {
        Dialogs.THIS.YesCallback = () =>
        {
            gameObject.SendMessage("CalvinorAction");

            CalvinorController.THIS.Reset();
        };
        // Cleared so that a No callback left over from an earlier dialog does not run.
        Dialogs.THIS.NoCallback = null;
        Dialogs.THIS.Confirm("Opravdu chcete resetovat profil?", "Ano", "Ne");
    }
}
