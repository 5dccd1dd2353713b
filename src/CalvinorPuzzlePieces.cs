/*
 * Shows a chapter's puzzle progress on piece images. Pieces after the chapter's puzzle index are
 * hidden. The piece at that index shows the empty sprite until the chapter is finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalvinorPuzzlePieces : MonoBehaviour
{
    public Sprite emptyPuzzlePiece;
    public Image[] puzzlePieces;

    void Start()
    {
        // Must sit directly under a CalvinorChapterButton whose chapter exists.
        CalvinorChapterButton chapter = transform.parent.GetComponent<CalvinorChapterButton>();
        int pieceIdx = CalvinorState.THIS.GetChapterPuzzleIndex(chapter.ChapterConfig.ChapterName);

        // Example: with 4 pieces and index 2, pieces 0 and 1 stay as they are, piece 2 is empty
        // unless the chapter is finished, and piece 3 is hidden. An index of 4 or more changes
        // nothing.
        if (pieceIdx >= puzzlePieces.Length)
            return;

        if (!CalvinorState.THIS.IsChapterFinished(chapter.ChapterConfig.ChapterName))
            puzzlePieces[pieceIdx].sprite = emptyPuzzlePiece;

        for (int i = pieceIdx + 1; i < puzzlePieces.Length; ++i)
            puzzlePieces[i].enabled = false;
    }
}
