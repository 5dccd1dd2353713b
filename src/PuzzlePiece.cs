/*
 * Drives a FloodFillStepped over frames: Step banks the frame time and runs fill steps, each
 * taking StepTime off the balance, while the balance stays positive; Fill finishes it at once.
 */
using UnityEngine;

public class PuzzlePiece
{
    public FloodFillStepped FF;
    public float CurrTime;
    public PuzzlePiece(FloodFillStepped floodFillStepped)
    {
        this.FF = floodFillStepped;
    }

    public void Step(float StepTime)
    {
        CurrTime += Time.deltaTime;

        while (!FF.IsDone() && CurrTime > 0)
        {
            CurrTime -= StepTime;
            FF.PerformFloodFillStep();
        }
    }

    public void Fill()
    {
        FF.PerformFloodFill();
    }

    public bool IsDone() { return FF.IsDone(); }
}
