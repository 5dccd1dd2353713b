/*
 * Sets up one scene's screen when it starts: it ends any running chapter when the menu screen
 * loads, saves progress if logged in, and then either records the screen name or shows the objects
 * that fit the current chapter variant. ActivateScreen first turns on every CalvinorVariant object
 * in the active scene. It then applies the ScreenVariants entry whose name matches CalvinorState's
 * Variant. If no entry matches, it hides the CalvinorVariant objects that declare any variants.
 * The inspector skip flags are passed on from Update during play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Uween;

[ExecuteInEditMode]
public class CalvinorScreen : MonoBehaviour {
    /// <summary>
    /// Start compares this with exact, case-sensitive equality against "0.05_MENU" and
    /// "0.06_PUZZLE".
    /// </summary>
    [Tooltip("Provide unique scene name, case-INsensitive.")]
    public string ScreenName = "CHAPTER-UNIQUE SCREEN NAME";
    [Tooltip("Must reference Canvas-BlackBars.")]
    public GameObject BlackBars;
    [Tooltip("Must reference Subtitles.")]
    public GameObject Subtitles;
    [Tooltip("Provide a list of screen variants")]
    public List<CalvinorScreenVariant> ScreenVariants;
    /// <summary>
    /// Guards ActivateScreen so that it runs only once for each component instance.
    /// </summary>
    public bool ScreenActivated = false;

    [Header("=== TICK TO SKIP TO NEXT SCENE ===")]
    public bool DEBUG_SKIP = false;
    public bool DEBUG_SKIP_TO_LAST_SCENE = false;

    public static CalvinorScreen THIS_SCENE => Singles.Get<CalvinorScreen>();

    void Awake()
    {
        // An inspector reference set by hand takes priority; the scene is searched only when the
        // field is empty.
        if (BlackBars == null)
        {
            BlackBars = GameObject.Find("Canvas-BlackBars");
        }
        if (Subtitles == null)
        {
            Subtitles = UFind.FirstAll("Subtitles Text Holder");
        }
        // Clears a flag that was saved ticked in the scene, so it doesn't skip as soon as the
        // scene loads.
        DEBUG_SKIP = false;
    }

    void Start()
    {
        if (BlackBars != null)
        {
            BlackBars.SetActive(true);
        }

        // Reaching the menu closes the running chapter: it is marked not running, its last run is
        // marked finished, and the running chapter is cleared before the save below.
        if (ScreenName == "0.05_MENU" && CalvinorState.THIS.ChapterName != "")
        {
            CalvinorState.THIS.SetChapterRunning(CalvinorState.THIS.ChapterName, false);
            CalvinorState.THIS.SetChapterLastRunFinished(CalvinorState.THIS.ChapterName, true);
            CalvinorState.THIS.ChapterName = "";
        }

        // Sends any changed state keys, including the chapter close-out just above.
        if (CalvinorBackend.THIS.LoggedIn)
        {
            CalvinorState.THIS.SaveInDb();
        }

        // With no chapter running, only the puzzle screen activates variants. Because Variant is
        // chapter-scoped, with an empty chapter name it is stored under the key ".RunningVariant".
        if (CalvinorState.THIS.ChapterName == "")
        {
            if (ScreenName == "0.06_PUZZLE")
            {
                Debug.Log($"{nameof(CalvinorScreen)}[{ScreenName}] started.");

                // The variant comes from the first configured chapter, or from ForcedVariant when
                // that is set.
                CalvinorState.THIS.Variant = CalvinorState.THIS.GetChapterVariant(CalvinorChaptersConfig.THIS.Config.Chapters[0].ChapterName);

                // tady se pak zavolá CalvinorScreen.ActivateScreen() podle aktivní kapitoly.
                ActivateScreen();
            }
            else
            {
                CalvinorState.THIS.Screen = ScreenName;
            }
            return;
        }

        // When a chapter is running, activation also requires a logged-in backend; otherwise the
        // screen stays as loaded until something else calls ActivateScreen.
        if (CalvinorBackend.THIS.LoggedIn)
        {
            Debug.Log($"{nameof(CalvinorScreen)}[{ScreenName}] started, {nameof(CalvinorBackend)} Logged in.");
            ActivateScreen();
        }
    }

    void Update()
    {
        // ExecuteInEditMode runs Update in the editor too; the skip flags act in play only.
        if (!Application.isPlaying)
        {
            return;
        }
        // The skip flags are handed on: to the scene's script, or to a helper kept across loads.
        if (DEBUG_SKIP)
        {
            // Each flag is cleared as soon as it is read, so one tick triggers a single skip.
            DEBUG_SKIP = false;
            if (SceneScript.THIS != null)
            {
                SceneScript.THIS.DEBUG_SKIP = true;
            }
        }
        if (DEBUG_SKIP_TO_LAST_SCENE)
        {
            DEBUG_SKIP_TO_LAST_SCENE = false;
            // A new game object is created on every tick of this flag.
            new GameObject(nameof(DebugSkipToLastScene)).AddComponent<DebugSkipToLastScene>();
        }
    }

    void UpdateVariants()
    {
    }

    public void ActivateScreen()
    {
        if (ScreenActivated)
        {
            return;
        }
        ScreenActivated = true;
        Debug.Log($"{nameof(CalvinorScreen)}[{ScreenName}] activating for variant: {CalvinorState.THIS.Variant}");

        // Objects hidden by an earlier activation are turned back on first, so that every variant
        // starts visible before filtering.
        foreach (CalvinorVariant variant in CalvinorScreen.FindAllCalvinorVariants())
        {
            if (!variant.gameObject.activeSelf)
            {
                variant.gameObject.SetActive(true);
            }
        }

        // Example: Variant "B" matches an entry named "b". That entry's ActivateObjects are shown
        // and its DeactivateObjects hidden, with null slots skipped, and the loop stops there.
        string chapterVariant = CalvinorState.THIS.Variant.ToLower();
        bool chapterVariantFound = false;
        foreach (CalvinorScreenVariant screenVariant in ScreenVariants)
        {
            if (screenVariant.VariantName.ToLower() != chapterVariant)
            {
                continue;
            }

            foreach (GameObject obj in screenVariant.ActivateObjects)
            {
                if (obj == null)
                {
                    continue;
                }
                obj.SetActive(true);
            }
            foreach (GameObject obj in screenVariant.DeactivateObjects)
            {
                if (obj == null)
                {
                    continue;
                }
                obj.SetActive(false);
            }

            chapterVariantFound = true;
            break;
        }

        // Without a matching entry, each object that lists any variant is hidden, and objects with
        // a null or empty variant list stay visible.
        if (!chapterVariantFound)
        {
            foreach (CalvinorVariant calvinorVariant in FindAllCalvinorVariants())
            {
                var variants = calvinorVariant.GetVariants();
                if (variants != null && variants.Count != 0)
                {
                    calvinorVariant.gameObject.SetActive(false);
                }
            }
        }

        // Recording the screen only after activation means CalvinorState's chapter screen keys
        // change only once this scene is set up.
        CalvinorState.THIS.Screen = ScreenName;
        CalvinorController.THIS.CalvinorSceneRunning(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Collects CalvinorVariant components from every root of the active scene and from all of
    /// their descendants, including inactive ones.
    /// </summary>
    public static IEnumerable<CalvinorVariant> FindAllCalvinorVariants()
    {
        List<CalvinorVariant> result = new List<CalvinorVariant>();
        foreach (GameObject go in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            CalvinorVariant variant = go.GetComponent<CalvinorVariant>();
            if (variant != null)
            {
                result.Add(variant);
            }

            // GetComponentsInChildren includes the root's own Transform, so a component on a root
            // object is listed twice; the callers here only toggle activity, so repeats have no
            // further effect.
            foreach (Transform child in go.transform.GetComponentsInChildren<Transform>(true))
            {
                variant = child.gameObject.GetComponent<CalvinorVariant>();
                if (variant != null)
                {
                    result.Add(variant);
                }
            }
        }
        return result;
    }
}
