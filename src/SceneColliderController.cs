/*
 * Positions the left and right wall colliders just outside the camera scroller's minimum and
 * maximum x, so their inner faces sit on those limits. It then centres the ceiling collider
 * between the walls and sets its width to the distance between their centres.
 */
using UnityEngine;

public class SceneColliderController : MonoBehaviour
{
    public CameraCanvasScroller cameraCanvasScroller;
    public BoxCollider leftWallCollider;
    public BoxCollider rightWallCollider;
    public BoxCollider ceilingWallCollider;

    // Start is called before the first frame update
    void Start()
    {
        SetupColliders();
    }


    public void SetupColliders()
    {
        //Left wall
        Vector3 leftWallPos = leftWallCollider.transform.position;
        // Offsetting by half the world-space width puts the inner face on the limit. For example,
        // minPosX -10 and width 2 give x -11, with the face at -10.
        leftWallPos.x = cameraCanvasScroller.minPosX - (leftWallCollider.bounds.size.x * 0.5f);
        leftWallCollider.transform.position = leftWallPos;

        //Right wall
        Vector3 rightWallPos = rightWallCollider.transform.position;
        rightWallPos.x = cameraCanvasScroller.maxPosX + (rightWallCollider.bounds.size.x * 0.5f);
        rightWallCollider.transform.position = rightWallPos;

        //Ceiling wall
        Vector3 ceilingWallPos = ceilingWallCollider.transform.position;
        // The midpoint of the two wall centres, for example -11 and 11 give 0 and a ceiling size x
        // of 22.
        ceilingWallPos.x = leftWallPos.x + ((rightWallPos.x - leftWallPos.x) * 0.5f);
        ceilingWallCollider.transform.position = ceilingWallPos;

        Vector3 ceilingWallSize = ceilingWallCollider.size;
        ceilingWallSize.x = rightWallPos.x - leftWallPos.x;
        ceilingWallCollider.size = ceilingWallSize;
    }
}
