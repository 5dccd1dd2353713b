/*
 * Hides a target object, either at once or by fading the alpha of its CanvasGroup or first
 * SpriteRenderer to 0 with cubic ease-in-out over the configured fade-out time. The constructor
 * parses the JSON metadata and classifies the target once as UI or sprite, and Start picks the
 * hide path from those flags. Tick decides whether the script waits for the fade, and FastForward
 * jumps straight to the hidden end state.
 */
using Uween;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SAHideMetadata
{
    /// <summary>
    /// Defaults to false, so an action with empty metadata deactivates the target with no fade.
    /// </summary>
    public bool FadeOut = false;
    /// <summary>
    /// When true, Tick holds the script until the fade's completion callback has run.
    /// </summary>
    public bool WaitForTween = false;
}

public class SAHide : ScriptActionBase
{
    public SAHideMetadata Metadata;
    public bool IsGUI;
    public bool IsSpriteRenderer;
    public TweenVec1 Tween;
    public bool TweenFinished;

    public SAHide(ScriptActionConfig cfg) : base(cfg)
    {
        if (cfg.Metadata != null && cfg.Metadata.Length > 0)
        {
            Metadata = JsonUtility.FromJson<SAHideMetadata>(cfg.Metadata);
        }
        else
        {
            Metadata = new SAHideMetadata();
        }
        if(Config.Target != null)
        {
            // A RectTransform marks a UI target; the sprite check runs only for non-UI targets, so
            // a UI object is never treated as a sprite.
            IsGUI = Config.Target.GetComponent<RectTransform>() != null;
            if(!IsGUI)
            {
                IsSpriteRenderer = UFind.FirstAll<SpriteRenderer>(Config.Target) != null;
            }
        }
    }

    public override void Start()
    {
        TweenFinished = false;
        if(Config.Target != null && Metadata.FadeOut)
        {
            GameObject go = Config.Target;
            if(IsGUI)
            {
                CanvasGroup canvasGroup = go.GetComponent<CanvasGroup>();
                if(canvasGroup == null)
                {
                    // The fade animates CanvasGroup alpha, so a group is added when the target
                    // lacks one.
                    canvasGroup = go.AddComponent<CanvasGroup>();
                }
                // Deactivation waits for the completion callback, so the fade stays visible until
                // alpha reaches 0.
                Tween = TweenCGA.Add(go, CalvinorFadeConfig.THIS.FadeOutTime, 0).EaseInOutCubic().Then(() => 
                {
                    TweenFinished = true;
                    Config.Target?.SetActive(false);
                });
            }
            else if(IsSpriteRenderer)
            {
                SpriteRenderer spriteRenderer = UFind.FirstAll<SpriteRenderer>(go);
                // Sprites fade over FadeOutTime and stay active at alpha 0 after the fade; they are
                // not deactivated.
                Tween = TweenSRA.Add(spriteRenderer.gameObject, CalvinorFadeConfig.THIS.FadeOutTime, 0).EaseInOutCubic().Then(() =>
                {
                    TweenFinished = true;
                });
            }
            else
            {
                // A target that is neither UI nor sprite has no alpha to fade, so it is simply
                // deactivated.
                Config.Target?.SetActive(false);
            }
        }
        else
        {
            Config.Target?.SetActive(false);
        }
    }

	public override bool Tick() 
	{
        if(Tween == null)
        {
            return false;
        }
        // Without WaitForTween the fade keeps running while the script moves on.
        if(!Metadata.WaitForTween)
        {
            return false;
        }
        return !TweenFinished;
    }

    public override void FastForward()
    {
        // Gives the same end state as a finished fade, inactive at alpha 0; alpha changes only on
        // an existing CanvasGroup or a found SpriteRenderer.
        Config.Target?.SetActive(false);
        if(Config.Target != null)
        {
            if(IsGUI)
            {
                CanvasGroup canvasGroup = Config.Target.GetComponent<CanvasGroup>();
                if(canvasGroup != null)
                {
                    canvasGroup.alpha = 0;
                }
            }
            else if(IsSpriteRenderer)
            {
                SpriteRenderer spriteRenderer = UFind.FirstAll<SpriteRenderer>(Config.Target);
                if(spriteRenderer != null)
                {
                    Color c = spriteRenderer.color;
                    c.a = 0;
                    spriteRenderer.color = c;
                }
            }
        }
    }

    /// <summary>
    /// Reactivates the target; a running tween is destroyed and the alpha is set back to 1.
    /// </summary>
    public override void Revert()
    {
        Config.Target?.SetActive(true);
        if(Config.Target != null)
        {
            if(Tween != null)
            {
                // Destroying the tween first keeps a fade still in progress from pulling alpha
                // back toward 0 after it is reset below.
                GameObject.Destroy(Tween);
                Tween = null;
            }
            if(IsGUI)
            {
                CanvasGroup canvasGroup = Config.Target.GetComponent<CanvasGroup>();
                if(canvasGroup != null)
                {
                    canvasGroup.alpha = 1;
                }
            }
            else if(IsSpriteRenderer)
            {
                SpriteRenderer spriteRenderer = UFind.FirstAll<SpriteRenderer>(Config.Target);
                if(spriteRenderer != null)
                {
                    Color c = spriteRenderer.color;
                    c.a = 1;
                    spriteRenderer.color = c;
                }
            }
        }
    }
}
