/*
 * Runs an audio quiz. QuizAudio holds the question clip, and QuizController finds the answer
 * buttons among its children, hides them and shares out their contents at random. It then plays
 * the question and reveals the buttons one at a time with their audio and a fade. Buttons become
 * clickable only after the last one has appeared. From then on, ButtonSelected moves the selection
 * and plays the chosen answer, and LogAnswer reports whether it was correct through
 * CalvinorBackend.THIS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Uween;

public class QuizAudio : MonoBehaviour
{
    [Header("=== AUDIO CLIP ===")]
    public AudioClip Question;
}

public class QuizController : MonoBehaviour
{
    /// <summary>
    /// Found in Start; while it is null, Show reveals the buttons at once and RepeatQuestion does
    /// nothing.
    /// </summary>
    private QuizAudio questionClip;

    [Header("=== AUDIO CLIP ===")]
    [Tooltip("In seconds, how much time to pause before showing next button from the quiz.")]
    public float DelayBetweenButtons = .75f;

    [Tooltip("If specified, will be used for all 'overlays' of buttons.")]
    public Sprite SelectedImage;
    [Header("=== BUTTON SELECTION ===")]
    [Tooltip("NOT USED ANYMORE, LEGACY")]
    public Color SelectedColor = Color.yellow;
    [Tooltip("NOT USED ANYMORE, LEGACY")]
    public Color NotSelectedColor = new Color(178 / 255f, 176 / 255f, 177 / 255f);

    [Header("=== FADE IN ===")]
    public float FadeInTime = 1f;

    [Header("=== RUNTIME ===")]
    public bool AppearedCompletely;
    public CalvinorQuizButton Selected;

    /// <summary>
    /// Filled in Start from the child buttons, including inactive ones. Show reveals them in this
    /// array order.
    /// </summary>
    public CalvinorQuizButton[] QuizButtons;
    public AudioSource Audio;

    public void Start()
    {
        Debug.Log("CalvinorScreen[" + CalvinorScreen.THIS_SCENE?.ScreenName + "]. Quiz started.");
        CalvinorScreen.THIS_SCENE?.ActivateScreen();

        questionClip = UFind.First<QuizAudio>(false);

        QuizButtons = GetComponentsInChildren<CalvinorQuizButton>();
        Debug.Log("  +-- Quiz buttons found: " + QuizButtons.Length);

        if (Audio == null)
        {
            Audio = GetComponent<AudioSource>();
        }

        // Hide reads QuizButtons and Audio, so it must run after both are set above.
        Hide();

        // The colors go to the first Button under each quiz button, with NotSelectedColor for the
        // normal and disabled states and SelectedColor for the pressed, selected and highlighted
        // states.
        ColorBlock cb = new ColorBlock();
        cb.normalColor = NotSelectedColor;
        cb.pressedColor = SelectedColor;
        cb.selectedColor = SelectedColor;
        cb.disabledColor = NotSelectedColor;
        cb.highlightedColor = SelectedColor;
        cb.colorMultiplier = 1f;
        cb.fadeDuration = .1f;
        foreach(CalvinorQuizButton qc in QuizButtons)
            qc.GetComponentInChildren<Button>(true).colors = cb;
    }

    /// <summary>
    /// Chains itself through tween callbacks. Each call reveals the button at index and schedules
    /// the next one; once index passes the end, every Visuals button is made clickable.
    /// </summary>
    private void ShowNextButton(CalvinorQuizButton[] quizButtons, int index)
    {
        if (index >= quizButtons.Length)
        {
            AppearedCompletely = true;

            foreach(CalvinorQuizButton qc in quizButtons)
            {
                qc.transform.Find("Visuals").GetComponent<Button>().interactable = true;
            }
            return;
        }

        CalvinorQuizButton quizButton = quizButtons[index];
        Audio.clip = quizButton.AudioClip;
        Audio.Play();
        quizButton.GetComponent<SubtitlesAudio>().PlaySubtitles(Audio);
        quizButton.gameObject.SetActive(true);

        float clipLength = quizButton.AudioClip == null ? 0 : quizButton.AudioClip.length;
        // Stays unclickable until the whole chain has finished.
        quizButton.transform.Find("Visuals").GetComponent<Button>().interactable = false;

        quizButton.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        Sine.EaseInOutSine(TweenCGA.Add(quizButton.gameObject, FadeInTime, 1)).From(0);

        // Show next button
        Sine.EaseInOutSine(TweenCustom.Add(gameObject, Math.Max(clipLength, FadeInTime), 1)).From(0).Then(() =>
        {
            TweenCustom.Add(gameObject, DelayBetweenButtons, 1).Then(() =>
            {
                ShowNextButton(QuizButtons, index + 1);
            });
        });
    }   

    public void Show()
    {
        // Randomize answers:
        List<CalvinorQuizButton> quizButtons = new List<CalvinorQuizButton>(QuizButtons.OrderBy((CalvinorQuizButton qb) => { return qb.LogOption; }));
        PuzzleGathered.Shuffle(quizButtons);
        // Instead of moving the GameObjects, this swaps what each slot holds: correctness, log
        // data, audio, sprite and subtitles. Slot i takes the content of shuffled entry i; the
        // entry still to come that named slot i's old content names its new holder instead. The
        // last slot is left with the one content remaining.
        for (int i = 0; i < quizButtons.Count - 1; i++)
        {
            CalvinorQuizButton c = QuizButtons[i];
            CalvinorQuizButton n = quizButtons[i];

            bool correct = c.CorrectAnswer;
            c.CorrectAnswer = n.CorrectAnswer;
            n.CorrectAnswer = correct;

            string logOpt = c.LogOption;
            c.LogOption = n.LogOption;
            n.LogOption = logOpt;

            CalvinorLogAction cLog = c.GetComponent<CalvinorLogAction>(), nLog = n.GetComponent<CalvinorLogAction>();

            CalvinorLogActionType iLog = cLog.Log;
            cLog.Log = nLog.Log;
            nLog.Log = iLog;

            string iActionType = cLog.ActionType;
            cLog.ActionType = nLog.ActionType;
            nLog.ActionType = iActionType;

            string iActionInfo = cLog.ActionInfo;
            cLog.ActionInfo = nLog.ActionInfo;
            nLog.ActionInfo = iActionInfo;

            AudioClip clip = c.AudioClip;
            c.AudioClip = n.AudioClip;
            n.AudioClip = clip;

            Image cImage = c.image;
            Image nImage = n.image;
            Sprite sprite = cImage.sprite;
            cImage.sprite = nImage.sprite;
            nImage.sprite = sprite;

            SubtitlesAudio cSubs = UFind.FirstAll<SubtitlesAudio>(c.gameObject);
            SubtitlesAudio nSubs = UFind.FirstAll<SubtitlesAudio>(n.gameObject);
            string tmpSubr = cSubs.SubtitlesSubrip;
            cSubs.SubtitlesSubrip = nSubs.SubtitlesSubrip;
            nSubs.SubtitlesSubrip = tmpSubr;

            // With QuizButtons [A,B,C] and a shuffle of [C,A,B]: at i=0, A takes C's content and
            // the list becomes [C,C,B]; at i=1, B takes A's content and C ends up with B's. So the
            // slots hold C, A, B.
            if (c != n)
                quizButtons[quizButtons.IndexOf(c, i + 1)] = n;
        }

        if (questionClip != null)
        {
            PlayQuizQuestion();
            // Waits for the question clip that PlayQuizQuestion just set, plus the gap between
            // buttons, before the first button is revealed.
            TweenCustom.Add(gameObject, Audio.clip.length + DelayBetweenButtons, 1).Then(() =>
            {
                ShowNextButton(QuizButtons, 0);
            });
        }
        else
        {
            ShowNextButton(QuizButtons, 0);
        }
    }

    private void PlayQuizQuestion() {
        if (questionClip == null)
            return;

        Audio.clip = questionClip.Question;
        Audio.Play();
        // The subtitles only play if the question object has a SubtitlesAudio.
        questionClip.gameObject.GetComponent<SubtitlesAudio>()?.PlaySubtitles(Audio);
    }

    public void Hide()
    {
        AppearedCompletely = false;
        foreach (CalvinorQuizButton qc in QuizButtons)
        {
            qc.gameObject.SetActive(false); 
        }
        // Stopping the audio also ends any reveal clip or question that is still playing.
        Audio.Stop();
    }

    public void ButtonSelected(CalvinorQuizButton button)
    {
        // Clicks are ignored until every button has appeared, and clicking the current selection
        // again does nothing.
        if (!AppearedCompletely)
            return;

        if (button == Selected)
            return;

        if (Selected != null)
        {
            // The previous selection loses its overlay and its audio and subtitles stop before the
            // new one starts.
            Selected.selectedOverlay.SetActive(false);
            Audio.Stop();
            Selected.GetComponent<SubtitlesAudio>().StopSubtitles();
        }
        Selected = button;
        if (Selected != null)
        {
            Selected.selectedOverlay.SetActive(true);
            if(SelectedImage != null) {
                // Only the sprite is swapped; without SelectedImage, the overlay keeps its own
                // image.
                Selected.selectedOverlay.GetComponentInChildren<Image>().sprite = SelectedImage;
            }
            Audio.clip = Selected.AudioClip;
            Audio.Play();
            Selected.GetComponent<SubtitlesAudio>().PlaySubtitles(Audio);
        }
    }

    public void LogAnswer()
    {
        if (Selected == null)
        {
            return; 
        }

        // CorrectAnswer and LogOption move together in Show's shuffle, so the logged option
        // matches the correctness that is reported.
        if (Selected.CorrectAnswer)
        {
            CalvinorBackend.THIS.LogAction("QUIZ ANSWER CORRECT", "správně, odpověď: " + Selected.LogOption, null);
            return;
        }

        CalvinorBackend.THIS.LogAction("QUIZ ANSWER INCORRECT", "špatně, odpověď: " + Selected.LogOption, null);
    }

    public void RepeatQuestion()
    {
        PlayQuizQuestion();
    }
}
