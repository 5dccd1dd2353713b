/*
 * Automates login and chapter start for testing. Start logs in with the configured credentials,
 * and the login callback switches to sceneToSwitchToAfterLogin. Update then waits for chapter
 * buttons to appear and starts the one whose chapter name equals startChapter.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoLogger : MonoBehaviour
{
    /// <summary>
    /// Cached on first lookup. Stays null if no AutoLogger exists, since none is created.
    /// </summary>
    private static AutoLogger _THIS = null;
    public static AutoLogger THIS
    {
        get
        {
            if(_THIS != null)
            {
                return _THIS;
            }
            return _THIS = FindObjectOfType<AutoLogger>();
        }
    }

    public string user = "TestUser";
    public string password = "<password>";
    public string sceneToSwitchToAfterLogin = "0.05_MENU";
    public string startChapter;
    public string variant;

    bool chapterSelected = false;

    void Start()
    {
        Debug.Log("---Start is invoked---");
        CalvinorBackend.THIS.Login(user, password, LoginCallback);
    }

    void LoginCallback(CalvinorRequest request)
	{
        // The request passed in is not inspected, so the switch happens whatever the login
        // returned.
        FindObjectOfType<SceneSwitcherController>().SwitchToScene(sceneToSwitchToAfterLogin);
    }

    void Update()
    {
        if (chapterSelected) return;

        var buttons = FindObjectsOfType<CalvinorChapterButton>();
        if (buttons.Length == 0) return;

        // Set before the match, so the search runs only on the first frame with any chapter
        // button. If no button matches startChapter, nothing starts and it is never retried.
        chapterSelected = true;
        CalvinorChapterButton button = buttons.FirstOrDefault(button => button.ChapterConfig.ChapterName == startChapter);
        if (!button) return;
        
        var controller = CalvinorController.THIS;
        controller.StartChapter(button);
    }

}
