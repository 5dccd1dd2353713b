/*
 * Quiz answer button. It carries the option to log and to show, a clip, and a correct-answer flag.
 * On click it sends CalvinorAction and hands itself to a QuizController, or, failing that, to a
 * QuizMultiController.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CalvinorQuizButton : MonoBehaviour
{
    [Header("=== DEFINITIONS ===")]
    [Tooltip("Option to be sent along the action log.")]
    public string LogOption = "";

    [Tooltip("Audioclip to be played when this button gets appeared.")]
    public AudioClip AudioClip;

    [Tooltip("Marks correct answer.")]
    public bool CorrectAnswer;

    [Header("=== VISUALS ===")]
    [Tooltip("Option to be written as text.")]
    public string TextOption = "";

    [Header("=== DEPENDENCIES ===")]
    public TextMeshProUGUI text;
    public Image image;
    public GameObject selectedOverlay;


    /// <summary>
    /// ExecuteInEditMode runs Start in the editor too. Text and overlay are set only in play mode,
    /// so edit mode leaves the scene as authored.
    /// </summary>
    public void Start()
    {
        if (Application.isPlaying)
        {
            text.text = TextOption;
            selectedOverlay.SetActive(false);
        }
    }

    public void Update()
    {
    }

    public void Clicked()
    {
        gameObject.SendMessage("CalvinorAction");
        // A QuizController takes precedence. If neither controller exists, the click only sends
        // CalvinorAction.
        QuizController quiz = FindObjectOfType<QuizController>();
        if (quiz == null)
        {
            QuizMultiController qm = FindObjectOfType<QuizMultiController>();
            qm?.ButtonClicked(this);
            return;
        }
        quiz.ButtonSelected(this);
    }
}
