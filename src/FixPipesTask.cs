using UnityEngine;

/// <summary>
/// Water flows along each spline only as far as the first pipe that is turned wrong, counted in
/// array order.
/// </summary>
public class FixPipesTask : MonoBehaviour {
    public Pixelplacement.Spline[] waterSplines;
    public SpinPipe[] spinPipes;
    public PipeControlPoints[] pipeControlPoints;

    /// <summary>
    /// Points are reparented rather than disabled, so the spline sees them appear and vanish
    /// without any activation changes.
    /// </summary>
    public Transform splineCache; //Empty Transform that all PipeControlPoint Transforms are attached to when hidden, so that we don't have to mess with activate/deactivate sections the spline. Local position of those Transforms must be 0,0,0 for this to work.

    public void BackButtonPressed () {
        LoadingScreen.LoadLevel("Main");
    }

    private void Update () {
        UpdateSpline();
    }

    private void UpdateSpline () {
        bool allHotPipesInPlace = true;
        bool allColdPipesInPlace = true;
        for (int i = 0; i < spinPipes.Length; i++) {
            SpinPipe spinPipe = spinPipes[i];
            // spinPipes and pipeControlPoints are paired by index and must be the same length.
            PipeControlPoints controlPoints = pipeControlPoints[i];

            if (allHotPipesInPlace) { //If all previous hot pipes have been correctly placed...
                // A pipe with no hot points never blocks the flow, whatever its rotation.
                if (spinPipe.IsCorrect() || controlPoints.hotPipePoints.Length <= 0) { //If the current SpinPipe has been correctly placed, or there are no hotPipePoints contained, then show it.
                    for (int j = 0; j < controlPoints.hotPipePoints.Length; j++) {
                        controlPoints.hotPipePoints[j].SetParent(waterSplines[0].transform);
                    }
                    continue;
                }
            }

            //else, the current SpinPipe is incorrect, so we hide it by inserting it into the splineCache...
            allHotPipesInPlace = false;
            for (int j = 0; j < controlPoints.hotPipePoints.Length; j++) {
                controlPoints.hotPipePoints[j].SetParent(splineCache);
            }
        }

        //Then, do all the same stuff for cold pipes too...
        for (int i = 0; i < spinPipes.Length; i++) {
            SpinPipe spinPipe = spinPipes[i];
            PipeControlPoints controlPoints = pipeControlPoints[i];

            if (allColdPipesInPlace) {
                if (spinPipe.IsCorrect() || controlPoints.coldPipePoints.Length <= 0) {
                    for (int j = 0; j < controlPoints.coldPipePoints.Length; j++) {
                        // Index 0 of waterSplines is the hot spline and index 1 the cold one.
                        controlPoints.coldPipePoints[j].SetParent(waterSplines[1].transform);
                    }
                    continue;
                }
            }

            allColdPipesInPlace = false;
            for (int j = 0; j < controlPoints.coldPipePoints.Length; j++) {
                controlPoints.coldPipePoints[j].SetParent(splineCache);
            }
        }
    }
}
