using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of the puzzle screen. Round r of chapter c is piece r * chapters + c, so the gathered
/// pieces are the first ones: those shown on an earlier visit are filled at once, the newly
/// gathered ones are flood-filled step by step, one after another, and the rest are hidden.
/// </summary>
public class PuzzleGathered : MonoBehaviour
{
    public Image[] Pieces;
    public float StepTime = 0.05f;
    public Color FillColor = Color.white;

    List<PuzzlePiece> filling = new List<PuzzlePiece>();

    void Start()
    {
        CalvinorChapterSO[] chapters = CalvinorChaptersConfig.THIS.Config.Chapters;
        int gathered = 0;
        foreach (CalvinorChapterSO chapter in chapters)
        {
            gathered += CalvinorState.THIS.GetChapterPuzzleIndex(chapter.ChapterName);
            if (CalvinorState.THIS.IsChapterFinished(chapter.ChapterName))
            {
                gathered++;
            }
        }
        gathered = System.Math.Min(gathered, System.Math.Min(chapters.Length * CalvinorState.CHAPTER_PUZZLE_PIECES, Pieces.Length));

        int shown = CalvinorState.THIS.AsInt().GetGlobalState("LastShownPuzzlePiecesCount");
        for (int i = 0; i < Pieces.Length; i++)
        {
            if (i >= gathered)
            {
                Pieces[i].enabled = false;
                continue;
            }
            // Each piece is filled from the centre of its sprite's texture.
            Texture2D texture = Pieces[i].sprite.texture;
            PuzzlePiece piece = new PuzzlePiece(new FloodFillStepped(texture, texture.width / 2, texture.height / 2, FillColor));
            if (i < shown)
            {
                piece.Fill();
            }
            else
            {
                filling.Add(piece);
            }
        }
        // Saved with the state on the next scene switch.
        CalvinorState.THIS.AsInt().SetGlobalState("LastShownPuzzlePiecesCount", gathered);
    }

    void Update()
    {
        PuzzlePiece piece = filling.Find(p => !p.IsDone());
        piece?.Step(StepTime);
    }

    /// <summary>
    /// Shuffles the list in place.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        ListExtensions.Shuffle(list);
    }
}
