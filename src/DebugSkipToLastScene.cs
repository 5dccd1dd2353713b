/*
 * Debug helper kept across scene loads. 0.2 s after each scene becomes active, it checks the scene
 * script once. It sets DEBUG_SKIP when the last action is SANextScene, and destroys itself
 * otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugSkipToLastScene : MonoBehaviour
{
    public string SceneName = "";
    public float DebugSkipIn = -1;
    public bool Skipping = false;

    public void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Update()
    {
        // A scene change restarts the timer and clears the one-shot Skipping flag.
        if (SceneName != SceneManager.GetActiveScene().name)
        {
            SceneName = SceneManager.GetActiveScene().name;
            DebugSkipIn = 0.2f;
            Skipping = false;
        }

        if (DebugSkipIn > 0)
        {
            DebugSkipIn -= Time.deltaTime;
        }
        else
        {
            // Skipping limits the check to once per scene, while a missing SceneScript is retried
            // every frame.
            if (Skipping) return;
            if (SceneScript.THIS == null) return;

            Skipping = true;

            // Actions must be non-empty; only its last entry decides.
            if (SceneScript.THIS.Actions[SceneScript.THIS.Actions.Length - 1] is SANextScene)
            {
                SceneScript.THIS.DEBUG_SKIP = true;
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
