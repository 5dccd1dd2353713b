/*
 * Fades a blur overlay out. Start saves the blur image's active state, size and color, forces it
 * active, and sets targets of size 0 and white. Each Tick counts HideTime down and interpolates
 * from the saved values toward those targets, deactivating the image once the countdown reaches 0.
 * Revert restores the saved size, color and active state.
 */
using UnityEngine;

public class SAHideBlurMetadata
{
	public CalvinorBlurImage BlurImage;
}

public class SAHideBlur : ScriptActionBase
{
    public SAHideBlurMetadata Metadata = new SAHideBlurMetadata();

	float time;
	float blurSizeCurr;
	float blurSizeTarget;
	Color blurColorCurr;
	Color blurColorTarget;

	float origBlurSize;
	Color origBlurColor;

	bool origActive;

    public SAHideBlur(ScriptActionConfig cfg) : base(cfg)
    {
		if(cfg.Target != null)
		{
			Metadata.BlurImage = UFind.FirstAll<CalvinorBlurImage>(cfg.Target);
		}
    }

    public override void Start()
    {
		origActive = Metadata.BlurImage.gameObject.activeSelf;
		Metadata.BlurImage.gameObject.SetActive(true);
        
		origBlurSize = blurSizeCurr = Metadata.BlurImage.GetBlurSize();
		origBlurColor = blurColorCurr = Metadata.BlurImage.GetBlurColor();

		time = CalvinorBlurConfig.THIS.HideTime;
		blurSizeTarget = 0.0f;
		blurColorTarget = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

	public override bool Tick()
	{
        time = time - Time.deltaTime;
		// Clamping at 0 makes the final Tick land exactly on the targets.
		if(time < 0)
		{
			time = 0;
		}

		// time / HideTime drops from 1 to 0, so the fade starts at the current blur.
		blurSizeCurr = Mathf.Lerp(blurSizeTarget, origBlurSize, time / CalvinorBlurConfig.THIS.HideTime);
		// Example: with HideTime 0.5, a 0.1 s frame leaves time 0.4 and a ratio of 0.8, so the
		// size becomes 80% of the original.
		Metadata.BlurImage.SetBlurSize(blurSizeCurr);
		blurColorCurr = new Color(
			Mathf.Lerp(blurColorTarget.r, origBlurColor.r, time / CalvinorBlurConfig.THIS.HideTime), 
			Mathf.Lerp(blurColorTarget.g, origBlurColor.g, time / CalvinorBlurConfig.THIS.HideTime), 
			Mathf.Lerp(blurColorTarget.b, origBlurColor.b, time / CalvinorBlurConfig.THIS.HideTime), 
			Mathf.Lerp(blurColorTarget.a, origBlurColor.a, time / CalvinorBlurConfig.THIS.HideTime));
		Metadata.BlurImage.SetBlurColor(blurColorCurr);

        if (time != 0)
			return true;

		// Deactivation comes only after the last interpolation, so the image is at size 0 and
		// white when it disappears.
		Metadata.BlurImage.gameObject.SetActive(false);
        
        return false;
	}

	public override void Revert ()
	{
		Metadata.BlurImage.SetBlurSize(origBlurSize);
		Metadata.BlurImage.SetBlurColor(origBlurColor);
		Metadata.BlurImage.gameObject.SetActive(origActive);
	}
}
