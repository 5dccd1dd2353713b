/*
 * The Subtitles holder's active state is set every frame. The label, sprite and sprite state are
 * redrawn only on frames where CalvinorState.Subtitles changes, which prevSubtitles tracks. A
 * click sends CalvinorAction and toggles through CalvinorController, and the next Update shows the
 * result.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows and toggles the subtitles state. The object tagged "Subtitles" follows CalvinorState.
/// </summary>
public class CalvinorSubtitlesButton : MonoBehaviour
{
    public Sprite ImageSubtitlesEnabled;
    public Sprite ImageSubtitlesEnabledOver;
    public Sprite ImageSubtitlesDisabled;
    public Sprite ImageSubtitlesDisabledOver;

    Button button;
    Image image;
    TextMeshProUGUI text;
    GameObject subtitlesHolder;

    bool prevSubtitles = false;

    public string TextSubtitlesEnabled = "Titulky zap.";
    public string TextSubtitlesDisabled = "Titulky vyp.";

    public void Start()
    {
        text = UFind.FirstAll<TextMeshProUGUI>(gameObject);
        image = UFind.FirstAll<Image>(gameObject);
        button = UFind.FirstAll<Button>(gameObject);
        subtitlesHolder = Singles.GetTagged("Subtitles", true);
        subtitlesHolder?.SetActive(CalvinorState.THIS.Subtitles);
        // Seeded with the opposite of the current state, so the first Update sees a change and
        // draws the matching label and sprites.
        prevSubtitles = !CalvinorState.THIS.Subtitles;
    }

    public void Update()
    {
        // Applied every frame, so the holder follows state changes made anywhere, not only by this
        // button.
        subtitlesHolder?.SetActive( CalvinorState.THIS.Subtitles );

        // Without both text and image, nothing is drawn and prevSubtitles is not updated. The
        // button component is not checked and must exist.
        if( text != null && image != null )
        {
            if( CalvinorState.THIS.Subtitles && !prevSubtitles )
            {
                text.text = TextSubtitlesEnabled;
                image.sprite = ImageSubtitlesEnabled;

                // SpriteState is a struct, so it is copied, edited and assigned back; otherwise
                // the change would not reach the button.
                var spriteState = button.spriteState;

                spriteState.highlightedSprite = ImageSubtitlesEnabledOver;
                // Pressed and selected use the plain sprite; only highlight uses the "Over"
                // variant.
                spriteState.pressedSprite = ImageSubtitlesEnabled;
                spriteState.selectedSprite = ImageSubtitlesEnabled;

                button.spriteState = spriteState;
            }
            else if( !CalvinorState.THIS.Subtitles && prevSubtitles )
            {
                text.text = TextSubtitlesDisabled;
                image.sprite = ImageSubtitlesDisabled;

                var spriteState = button.spriteState;

                spriteState.highlightedSprite = ImageSubtitlesDisabledOver;
                spriteState.pressedSprite = ImageSubtitlesDisabled;
                spriteState.selectedSprite = ImageSubtitlesDisabled;

                button.spriteState = spriteState;
            }

            prevSubtitles = CalvinorState.THIS.Subtitles;
        }
    }

    public void Clicked()
    {
        gameObject.SendMessage("CalvinorAction");

        CalvinorController.THIS.SubtitlesToggle();
    }
}
