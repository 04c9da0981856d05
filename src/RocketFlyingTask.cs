/*
 * Each frame the rocket is wrapped to the opposite edge of the world-bounds box if it has left it,
 * and then the task camera is centred on the rocket in x and y while keeping its own depth.
 * Wrapping runs before the camera update, so the camera is never placed at a position outside the
 * box. The back button loads the "Main" level through LoadingScreen.
 */
using UnityEngine;

public class RocketFlyingTask : Task
{
    //Object Reference Variables
    public Rocket rocket;
    public BoxCollider worldBounds;

    //Touch Variables
    float touchStartTime;
    float touchDuration;
    Vector3 touchStartPos = Vector3.zero;
    Vector3 touchEndPos = Vector3.zero;




    /*MONOBEHAVIOUR METHODS*/
    protected override void Awake()
    {
        base.Awake();
    }


    public override void Enable()
    {
        base.Enable();
    }


    public override void Disable() 
    {
        base.Disable();
    }


    protected override void Start()
    {
        base.Start();
    }


    protected override void Update()
    {    
        // Wrap first so the camera follows the corrected position in the same frame.
        CheckWrapRocketPosition();
        UpdateCameraPosition();
        base.Update();
    }


    /*==============*/
    /*CAMERA METHODS*/
    /*==============*/
    void UpdateCameraPosition()
    {
        // Only x and y are copied, so the camera keeps its z distance from the rocket.
        Vector3 camPos = taskCamera.transform.position;
        camPos.x = rocket.transform.position.x;
        camPos.y = rocket.transform.position.y;

        taskCamera.transform.position = camPos;
    }




    /*==============*/
    /*ROCKET METHODS*/
    /*==============*/
    private void CheckWrapRocketPosition()
    {
        Vector3 rocketPos = rocket.transform.position;
        Vector3 worldBoundsPos = worldBounds.transform.position;

        // Edges come from the collider's transform position plus or minus half its size; for
        // example, position x 0 and size x 20 give minX -10 and maxX 10, so a rocket at 10.5 jumps
        // to -10.
        float maxX = worldBoundsPos.x + (worldBounds.size.x * 0.5f);
        float minX = worldBoundsPos.x - (worldBounds.size.x * 0.5f);
        float maxY = worldBoundsPos.y + (worldBounds.size.y * 0.5f);
        float minY = worldBoundsPos.y - (worldBounds.size.y * 0.5f);

        // The else-if chain corrects at most one edge per frame, so a rocket that leaves past a
        // corner has its y wrapped on the following frame.
        if (rocketPos.x > maxX)
            rocketPos.x = minX;
        else if (rocketPos.x < minX)
            rocketPos.x = maxX;
        else if (rocketPos.y > maxY)
            rocketPos.y = minY;
        else if (rocketPos.y < minY)
            rocketPos.y = maxY;

        rocket.transform.position = rocketPos;
    }


    public void BackButtonPressed()
    {
        LoadingScreen.LoadLevel("Main");
    }
}
