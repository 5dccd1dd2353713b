/*
 * Runs a multi-choice quiz. Start finds the child quiz buttons, hides them and gives every
 * button's Button the same color settings. Show can shuffle the buttons' content, plays the
 * question clip when a QuizAudio exists, and then reveals the buttons one at a time through
 * ShowNextButton, which sets AppearedCompletely once every button has faded in. Clicks before that
 * are ignored. After that, ButtonClicked toggles a button in Selected, plays its clip and
 * subtitles on the single shared AudioSource, and shows or hides NextButton. LogAnswer sends the
 * selected LogOption values to the backend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Uween;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class QuizMultiController: MonoBehaviour {

	[Header("=== QUIZ ===")]
	public bool AllowZeroAnswers;
	[Header("=== AUDIO CLIP ===")]
	[Tooltip("In seconds, how much time to pause before showing next button from the quiz.")]
	public float DelayBetweenButtons = 0.75f;

	[Header("=== BUTTON SELECTION ===")]
	[Tooltip("NOT USED ANYMORE, LEGACY")]
	public Color SelectedColor = Color.yellow;
	[Tooltip("NOT USED ANYMORE, LEGACY")]
	public Color NotSelectedColor = new Color(178.0f / 255, 176.0f / 255.0f, 177.0f / 255.0f); // #b2b0b1

	[Header("=== FADE IN ===")]
	public float FadeInTime = 1.0f;

	private QuizAudio questionClip;
	[Tooltip("If specified, will be used for all 'overlays' of buttons.")]
	public Sprite SelectedImage;

	[Header("=== NEXT BUTTON ===")]
	public GameObject NextButton;

	[Header("=== RUNTIME ===")]
	public bool ShuffleOptions;

	public bool AppearedCompletely;

	public CalvinorQuizButton[] QuizButtons;
	public List<CalvinorQuizButton> Selected = new List<CalvinorQuizButton>();
	public AudioSource Audio;
	public CalvinorQuizButton ButtonPlaying;
	/// <summary>
	/// QuizButtons and Audio must be assigned before Hide runs, because Hide deactivates every
	/// entry of QuizButtons and stops Audio.
	/// </summary>
	public void Start() {
		questionClip = UFind.First<QuizAudio>();
		QuizButtons = GetComponentsInChildren<CalvinorQuizButton>();
		if(Audio == null) {
			Audio = GetComponent<AudioSource>();
		}
		Hide();

		ColorBlock cb = new ColorBlock();
		cb.normalColor = NotSelectedColor;
		cb.pressedColor = SelectedColor;
		cb.selectedColor = SelectedColor;
		cb.disabledColor = NotSelectedColor;
		cb.highlightedColor = SelectedColor;
		cb.colorMultiplier = 1.0f;
		cb.fadeDuration = 0.1f;
		foreach(CalvinorQuizButton qb in QuizButtons) {
			// The true argument includes inactive objects, which is needed because Hide has just
			// deactivated every button.
			qb.GetComponentInChildren<Button>(true).colors = cb;
		}
	}

	/// <summary>
	/// Reveals the button at index and then schedules the next index through tween callbacks, so
	/// the buttons appear in sequence. The next button starts after max(clip length, FadeInTime)
	/// plus DelayBetweenButtons. For example, a 2.0 s clip with FadeInTime 1.0 and a delay of 0.75
	/// gives 2.75 s.
	/// </summary>
	private void ShowNextButton(CalvinorQuizButton[] quizButtons, int index) {
		// Once the index passes the last button, all buttons are made interactable together and
		// ButtonClicked starts accepting clicks.
		if(index >= quizButtons.Length) {
			AppearedCompletely = true;
			foreach(CalvinorQuizButton qb in quizButtons) {
				qb.transform.Find("Visuals").GetComponent<Button>().interactable = true;
			}
			return;
		}

		CalvinorQuizButton quizButton = quizButtons[index];
		Audio.clip = quizButton.AudioClip;
		Audio.Play();
		quizButton.GetComponent<SubtitlesAudio>().PlaySubtitles(Audio);
		quizButton.gameObject.SetActive(true);
		// A button without a clip counts as zero length, so its wait falls back to FadeInTime.
		var clipLength = (quizButton.AudioClip == null) ? 0f : quizButton.AudioClip.length;

		// The button stays non-interactable while it fades in and is only re-enabled in the final
		// branch above.
		quizButton.transform.Find("Visuals").GetComponent<Button>().interactable = false;
		quizButton.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
		quizButton.gameObject.TweenCGA(FadeInTime, 1.0f).EaseInOutSine().From(0f);
		// This tween on the controller's own object serves only as a timer for chaining the next
		// step.
		gameObject.TweenCustom(Math.Max(clipLength, FadeInTime), 1.0f).EaseInOutSine().From(0f).Then(() => {
			gameObject.TweenCustom(DelayBetweenButtons, 1.0f).Then(() => {
				ShowNextButton(QuizButtons, index + 1);
			});
		});
	}

	public void Show() {
		if(ShuffleOptions) {
			// this will shuffle: LogOption, CorrectAnswer, Audio Clip, Subtitles, Text

			// suffle the data
			List<CalvinorQuizButton> shuffled = new List<CalvinorQuizButton>(QuizButtons.OrderBy((CalvinorQuizButton qb) => qb.LogOption));
			shuffled.Shuffle();

			// apply shuffled data to the buttons
			for(int i = 0; i < shuffled.Count - 1; i++) {
				CalvinorQuizButton a = QuizButtons[i];
				CalvinorQuizButton b = shuffled[i];

				// swap correct
				bool isCorrect = a.CorrectAnswer;
				a.CorrectAnswer = b.CorrectAnswer;
				b.CorrectAnswer = isCorrect;

				// swap log options
				string logOption = a.LogOption;
				a.LogOption = b.LogOption;
				b.LogOption = logOption;

				// swap log actions
				var logA = a.GetComponent<CalvinorLogAction>();
				var logB = b.GetComponent<CalvinorLogAction>();

				var log = logA.Log;
				logA.Log = logB.Log;
				logB.Log = log;

				var logType = logA.ActionType;
				logA.ActionType = logB.ActionType;
				logB.ActionType = logType;

				var logInfo = logA.ActionInfo;
				logA.ActionInfo = logB.ActionInfo;
				logB.ActionInfo = logInfo;

				// swap clips
				AudioClip clip = a.AudioClip;
				a.AudioClip = b.AudioClip;
				b.AudioClip = clip;

				// swap texts images
				Image imgA = a.image;
				Image imgB = b.image;
				Sprite spriteA = imgA.sprite;
				imgA.sprite = imgB.sprite;
				imgB.sprite = spriteA;

				// swap texts
				SubtitlesAudio srtA = UFind.FirstAll<SubtitlesAudio>(a.gameObject);
				SubtitlesAudio srtB = UFind.FirstAll<SubtitlesAudio>(b.gameObject);
				string srt = srtA.SubtitlesSubrip;
				srtA.SubtitlesSubrip = srtB.SubtitlesSubrip;
				srtB.SubtitlesSubrip = srt;

				// a's old content is now in b: a later entry that named a names b instead
				if(a != b) {
					// The entries from i onward always name the buttons that still hold unplaced
					// content. Since b is not a, a must appear after i, and from now on its
					// content is found in b.
					shuffled[shuffled.IndexOf(a, i + 1)] = b;
				}
			}
		}

		if(questionClip != null) {
			PlayQuestionClip();
			// PlayQuestionClip has put the question clip into Audio.clip, so the buttons start
			// appearing after that clip's length plus DelayBetweenButtons.
			gameObject.TweenCustom(Audio.clip.length + DelayBetweenButtons, 1.0f).Then(() => {
				ShowNextButton(QuizButtons, 0);
			});
		} else {
			ShowNextButton(QuizButtons, 0);
		}
	}

	void PlayQuestionClip() {
		if(questionClip == null) {
			return;
		}
		Audio.clip = questionClip.Question;
		Audio.Play();
		questionClip.gameObject.GetComponent<SubtitlesAudio>()?.PlaySubtitles(Audio);
	}

	public void Hide() {
		AppearedCompletely = false;
		foreach(CalvinorQuizButton qb in QuizButtons) {
			qb.gameObject.SetActive(false);
		}
		Audio.Stop();
	}

	/// <summary>
	/// Toggles selection: a selected button is unselected, and any other button is selected.
	/// </summary>
	public void ButtonClicked(CalvinorQuizButton button) {
		if(!AppearedCompletely) {
			return;
		}
		if(Selected.Contains(button)) {
			ButtonUnselected(button);
		} else {
			ButtonSelected(button);
		}
	}

	void ButtonSelected(CalvinorQuizButton button) {
		// All buttons share one AudioSource, so the clip and subtitles that are playing are
		// stopped before the new button's clip starts.
		if(ButtonPlaying != null) {
			StopButtonAudio(ButtonPlaying);
		}

		Selected.Add(button);

		button.selectedOverlay.SetActive(true);
		if(SelectedImage != null) {
			button.selectedOverlay.GetComponentInChildren<Image>().sprite = SelectedImage;
		}

		Audio.clip = button.AudioClip;
		Audio.Play();
		button.GetComponent<SubtitlesAudio>().PlaySubtitles(Audio);
		ButtonPlaying = button;
		if(Selected.Count > 0) {
			NextButton?.SetActive(true);
		}
	}

	void StopButtonAudio(CalvinorQuizButton buttonPlaying) {
		Audio.Stop();
		buttonPlaying.GetComponent<SubtitlesAudio>().StopSubtitles();
	}

	void ButtonUnselected(CalvinorQuizButton button) {
		Selected.Remove(button);
		button.selectedOverlay.SetActive(false);

		// Audio is stopped only when the unselected button is the one whose clip was last started.
		if(ButtonPlaying == button) {
			StopButtonAudio(ButtonPlaying);
		}
		// When AllowZeroAnswers is true, NextButton stays visible even after every answer is
		// unselected.
		if(Selected.Count == 0 && AllowZeroAnswers == false) {
			NextButton?.SetActive(false);
		}
	}

	/// <summary>
	/// Joins the LogOption values in click order, so selecting "A" and then "C" logs "A, C". A
	/// fixed word is logged instead when nothing is selected.
	/// </summary>
	public void LogAnswer() {
		string answer = "";
		if(Selected != null) {
			foreach(CalvinorQuizButton qb in Selected) {
				if(answer != "") {
					answer += ", ";
				}
				answer += qb.LogOption;
			}
		}

		CalvinorBackend.THIS.LogAction("MULTIQUIZ ANSWER", "zvolené možnosti: " + (answer.Length == 0 ? "žádná" : answer));
	}

	public void RepeatQuestion() {
		PlayQuestionClip();
	}
}
